using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The choice of view a preview shows; its state is kept with the window's.
    /// </summary>
    public class CRevViewSelectorVM : VMBase
    {
    }
}
