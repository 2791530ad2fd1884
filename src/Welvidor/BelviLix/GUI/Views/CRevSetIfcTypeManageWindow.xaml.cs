using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The product types and their IFC types; OK sets the IFC types chosen.
    /// </summary>
    public partial class CRevSetIfcTypeManageWindow : Window
    {
        public CRevSetIfcTypeManageWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
