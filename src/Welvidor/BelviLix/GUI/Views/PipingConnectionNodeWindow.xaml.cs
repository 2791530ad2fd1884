using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// Edits a piping connection node's design data, as its view model holds them.
    /// </summary>
    public partial class PipingConnectionNodeWindow : Window
    {
        public PipingConnectionNodeWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
