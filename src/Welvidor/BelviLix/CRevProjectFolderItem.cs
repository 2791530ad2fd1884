namespace Welvidor.BelviLix
{
    /// <summary>
    /// A configuration folder as the project sets it: whether the project overrides the user's
    /// folder, and the folder it uses then.
    /// </summary>
    public class CRevProjectFolderItem
    {
        public CRevProjectFolderItem(long id, bool isProjectOverride, string folder)
        {
            this.id = (ConfFolderId)id;
            this.isProjectOverride = isProjectOverride;
            this.folder = folder;
        }

        public ConfFolderId id { get; }

        public bool isProjectOverride { get; }

        public string folder { get; }
    }
}
