using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The LOD selection dialog: the level of detail and the views to give it.
    /// </summary>
    public partial class LodSelectionWindow : Window
    {
        public LodSelectionWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
