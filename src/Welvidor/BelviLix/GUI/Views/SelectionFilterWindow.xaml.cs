using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The selection filter dialog: the groups of the selection, each with its box.
    /// </summary>
    public partial class SelectionFilterWindow : Window
    {
        public SelectionFilterWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
