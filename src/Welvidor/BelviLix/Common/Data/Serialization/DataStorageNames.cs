namespace Welvidor.BelviLix.Common.Data.Serialization
{
    /// <summary>
    /// The names of the data storage elements in which BelviLix keeps its data in a document.
    /// </summary>
    public static class DataStorageNames
    {
        public const string DeviceConnectionSettings = "BelviLix Device Connection Settings";
    }
}
