namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// How a support is fixed to the building: hung from the ceiling, or held by or in a wall.
    /// </summary>
    public enum SHConnectType
    {
        EM_ASS_CONNECT_TYPE_CEILING,
        EM_ASS_CONNECT_TYPE_CEILING_IN_WALL,
        EM_ASS_CONNECT_TYPE_SUPPORT_BY_WALL,
        EM_ASS_CONNECT_TYPE_SUPPORT_IN_WALL
    }
}
