namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// Which way a support's part extends from the pipe it holds.
    /// </summary>
    public enum DirectionWithPipeRel
    {
        DIRECTION_EXTEND_UP,
        DIRECTION_EXTEND_DOWN,
        DIRECTION_EXTEND_LEFT,
        DIRECTION_EXTEND_RIGHT,
        DIRECTION_EXTEND_BOTH,
        DIRECTION_VERTICALTO
    }
}
