namespace Welvidor.BelviLix
{
    /// <summary>
    /// The content folders of the Options window.
    /// </summary>
    public enum ContentFolderId
    {
        LocalDbFolder,
        DataFolder,
        SymbolFolder,
        UserSymbolFolder
    }
}
