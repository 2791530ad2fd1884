namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// Which MEP systems a support takes: those of its family, or any the user connects.
    /// </summary>
    public enum MEPSystemDirection
    {
        SUCH_NONE,
        SUCH_USERCONECTABLE
    }
}
