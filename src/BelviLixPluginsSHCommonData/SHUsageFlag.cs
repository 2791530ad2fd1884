namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// What a support family is used as: a support of its own, a part of an assembly, or a drum.
    /// </summary>
    public enum SHUsageFlag
    {
        SHON_NORMAL,
        SHON_ASSEMBLED,
        SHON_DRUM
    }
}
