using NorroVan.ViewModels.ViewManager;

namespace NorroVan.Models.ViewManager
{
    /// <summary>
    /// A tab of the view manager: its attribute (title, style) and its view model.
    /// </summary>
    public class ViewManagerMainInfo
    {
        public ViewManagerAtrribute ExtraInfo { get; set; }

        public ViewManagerBaseVm BaseVm { get; set; }
    }
}
