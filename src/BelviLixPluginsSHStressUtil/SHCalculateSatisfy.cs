namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// A stress check's result: not checked, or whether the stresses stay within the allowed.
    /// </summary>
    public enum SHCalculateSatisfy
    {
        UNCHECK,
        SATISFY,
        NOT_SATISFY
    }
}
