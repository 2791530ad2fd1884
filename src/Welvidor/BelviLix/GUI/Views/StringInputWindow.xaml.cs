using System.Windows;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// Asks for a text, as a text input dialog's view model tells.
    /// </summary>
    public partial class StringInputWindow : Window
    {
        public StringInputWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            DialogResult = true;
        }
    }
}
