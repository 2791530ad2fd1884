using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The view model of a tool window's tool bar.
    /// </summary>
    public class CRevToolBarVM : WindowVM
    {
    }
}
