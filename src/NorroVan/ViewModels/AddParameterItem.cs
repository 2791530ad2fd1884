using NorroVan.Models.ViewManager;

namespace NorroVan.ViewModels
{
    /// <summary>
    /// A column to show in the copy dialog: the parameter chosen for it.
    /// </summary>
    public class AddParameterItem
    {
        public ViewManagerConlumnInfo SelectedItem { get; set; }
    }
}
