using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The project's parameter mappings between model elements and schematic symbols, with the
    /// editor of one mapping below them.
    /// </summary>
    public partial class SchematicSettingsWindow : Window
    {
        public SchematicSettingsWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
