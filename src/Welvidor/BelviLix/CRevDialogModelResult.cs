namespace Welvidor.BelviLix
{
    /// <summary>
    /// How a dialog that a view model opens was closed.
    /// </summary>
    public enum CRevDialogModelResult
    {
        DMR_NONE,
        DMR_OK,
        DMR_CANCEL
    }
}
