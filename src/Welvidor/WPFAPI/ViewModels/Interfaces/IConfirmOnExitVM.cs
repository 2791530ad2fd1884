namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
    /// <summary>
    /// A window view model that the window asks before it closes with OK or Cancel; false keeps the
    /// window open.
    /// </summary>
    public interface IConfirmOnExitVM
    {
        bool ConfirmOnOK();

        bool ConfirmOnCancel();
    }
}
