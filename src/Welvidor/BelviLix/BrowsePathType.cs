namespace Welvidor.BelviLix
{
    /// <summary>
    /// Whether a path names a file or a folder.
    /// </summary>
    public enum BrowsePathType
    {
        bt_File,
        bt_Folder
    }
}
