/*
 * Binds the name prefix in code, ticks the range radio button that matches the view model's Range,
 * and turns the view model's file flags into message boxes. A box is shown only when its flag's
 * property changes and the flag is true. The overwrite question writes its Yes or No answer back
 * to WarningResult, while the two error boxes only inform.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The EKlimax export dialog. It checks the name prefix by the view model's name rule and asks
    /// or tells what the view model's checks of the target file raise.
    /// </summary>
    public partial class EKlimaxExportWindow : Window
    {
        public EKlimaxExportWindow()
        {
            InitializeComponent();
            // The prefix binding needs the view model's own NameRule, so it is made once the data
            // context arrives; PropertyChanged runs each keystroke through the rule.
            DataContextChanged += (sender, args) =>
            {
                EKlimaxExportVM vm = (EKlimaxExportVM)DataContext;
                prefix.SetBinding(TextBox.TextProperty, new Binding("NamePrefix") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, ValidationRules = { vm.NameRule } });
                (vm.Range == 1 ? rangeSelection : rangeProject).IsChecked = true;
                vm.PropertyChanged += onPropertyChanged;
            };
        }

        private void onPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            EKlimaxExportVM vm = (EKlimaxExportVM)DataContext;
            if (args.PropertyName == "ShowFileUsedError" && vm.ShowFileUsedError)
            {
                MessageBox.Show(this, "The target file is read-only or in use.", Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (args.PropertyName == "ShowFileExistsWarning" && vm.ShowFileExistsWarning)
            {
                // The answer is stored in the view model's WarningResult rather than returned.
                vm.WarningResult = MessageBox.Show(this, "The target file exists. Overwrite it?", Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            }
            else if (args.PropertyName == "ShowFileError" && vm.ShowFileError)
            {
                MessageBox.Show(this, vm.FileErrorText, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each range button carries its range number as a string Tag; for example Tag "1" sets
        /// Range to 1, which the constructor maps back to the selection button.
        /// </summary>
        private void onRange(object sender, RoutedEventArgs args)
        {
            ((EKlimaxExportVM)DataContext).Range = int.Parse((string)((RadioButton)sender).Tag);
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
