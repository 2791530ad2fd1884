using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The datasets available, the chosen one selected; OK keeps the choice.
    /// </summary>
    public partial class CRevManageDatasetWindow : Window
    {
        public CRevManageDatasetWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
