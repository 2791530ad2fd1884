using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.WPFAPI.Views.Utils
{
    /// <summary>
    /// How the window manager shows a modeless window: its view model and the id under which the
    /// window's place is kept.
    /// </summary>
    public class WindowConfiguration
    {
        public static WindowConfiguration Create(WindowVM vm, string vmId)
        {
            return new WindowConfiguration { ViewModel = vm, VmId = vmId };
        }

        /// <summary>
        /// With UseSharedPositionFlag the window's place is kept under the id; without, it is not kept.
        /// </summary>
        public static WindowConfiguration Create(WindowVM vm, string vmId, WindowConfigurationFLags flags)
        {
            return Create(vm, (flags & WindowConfigurationFLags.UseSharedPositionFlag) != 0 ? vmId : null);
        }

        public WindowVM ViewModel { get; private set; }

        public string VmId { get; private set; }
    }
}
