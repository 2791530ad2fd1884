namespace Welvidor.BelviLix
{
    /// <summary>
    /// The configuration files and folders of the Options window that a project may override. The
    /// order is that of their slots in the project settings.
    /// </summary>
    public enum ConfFolderId
    {
        cfId_IFC,
        cfId_PMAP,
        cfId_PMERGE,
        cfId_BATCH,
        cfId_ROOM_DATASTORE,
        cfId_CABLE_LAYOUT
    }
}
