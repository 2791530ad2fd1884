using System.Windows;

namespace RalreRen.Views
{
    /// <summary>
    /// Edits the clearance analysis's settings that its view model holds.
    /// </summary>
    public partial class ClearanceSettingsWindow : Window
    {
        public ClearanceSettingsWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            if (((ClearanceSettingsVM)DataContext).isValid())
            {
                DialogResult = true;
            }
        }
    }
}
