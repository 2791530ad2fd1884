using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The choice of the primary and secondary panel of a panel border arrow.
    /// </summary>
    public partial class PanelBorderArrowWindow : Window
    {
        public PanelBorderArrowWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
