using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The panel choice: the main panels with their sub panels, ticked to take part.
    /// </summary>
    public partial class SelectPanelsWindow : Window
    {
        public SelectPanelsWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
