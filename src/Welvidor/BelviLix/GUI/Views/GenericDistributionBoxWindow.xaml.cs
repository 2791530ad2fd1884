using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The generic distribution box dialog: sizes, height and national classification.
    /// </summary>
    public partial class GenericDistributionBoxWindow : Window
    {
        public GenericDistributionBoxWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
