using System.Windows;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The contextual tab's commands, ticked as enabled; OK keeps the ticks.
    /// </summary>
    public partial class CRevCommandSelectionWindow : Window
    {
        public CRevCommandSelectionWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            DialogResult = true;
        }
    }
}
