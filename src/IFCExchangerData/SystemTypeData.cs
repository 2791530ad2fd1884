namespace IFCExchangerData
{
    /// <summary>
    /// The system type an IFC segment belongs to, by name.
    /// </summary>
    public class SystemTypeData
    {
        public string Name = "";
    }
}
