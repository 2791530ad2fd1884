namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// How the user closed a dialog that a view model opens.
    /// </summary>
    public enum MessageBoxResults
    {
        None,
        OK,
        Cancel
    }
}
