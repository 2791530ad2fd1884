namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// The language of the plug-ins' texts.
    /// </summary>
    public enum Language
    {
        English,
    }
}
