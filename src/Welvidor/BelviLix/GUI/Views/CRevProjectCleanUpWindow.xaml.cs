using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The project clean-up's choices; OK cleans the project up.
    /// </summary>
    public partial class CRevProjectCleanUpWindow : Window
    {
        public CRevProjectCleanUpWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
