using BelviLix.Plugins.Features1.UI.ViewModels;

namespace NorroVan.Models.ViewManager
{
    /// <summary>
    /// A menu item or tool button: its text, state and command.
    /// </summary>
    public class MenuInfo
    {
        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public RelayCommand MenuCommand { get; set; }
    }
}
