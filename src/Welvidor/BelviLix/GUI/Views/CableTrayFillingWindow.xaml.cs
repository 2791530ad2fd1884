using System.ComponentModel;
using System.Windows;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The cable tray filling dialog. It shows the view model's preview, asks for a selection set's
    /// name when the view model opens its name dialog, and tells when a set could not be saved.
    /// </summary>
    public partial class CableTrayFillingWindow : Window
    {
        public CableTrayFillingWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                CableTrayFillingVM vm = (CableTrayFillingVM)DataContext;
                vm.PropertyChanged += onPropertyChanged;
                vm.SelectionSetNameDlg.PropertyChanged += onNameDialog;
            };
        }

        private void onPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            CableTrayFillingVM vm = (CableTrayFillingVM)DataContext;
            if (args.PropertyName == "PreviewImage")
            {
                preview.Source = ImageSources.of(vm.PreviewImage);
            }
            else if (args.PropertyName == "ShowSaveConfError" && vm.ShowSaveConfError)
            {
                MessageBox.Show(this, "The selection set could not be saved.", Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void onNameDialog(object sender, PropertyChangedEventArgs args)
        {
            CRevStringInputDlgVM dialog = (CRevStringInputDlgVM)sender;
            if (args.PropertyName == "IsOpen" && dialog.IsOpen)
            {
                StringInputWindow window = new StringInputWindow { Owner = this, DataContext = dialog };
                dialog.DialogResult = window.ShowDialog() == true ? MessageBoxResults.OK : MessageBoxResults.Cancel;
                dialog.IsOpen = false;
            }
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
