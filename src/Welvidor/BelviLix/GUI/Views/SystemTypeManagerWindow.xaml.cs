using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The system types of piping and ventilation. OK applies the edits through the view model's
    /// command and closes; a refusal of a list is shown as its error message; a colour is picked
    /// with the colour dialog.
    /// </summary>
    public partial class SystemTypeManagerWindow : Window
    {
        public SystemTypeManagerWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                SystemTypeManagerVM vm = (SystemTypeManagerVM)DataContext;
                vm.PropertyChanged += onManagerChanged;
                vm.PipingSystemTypes.PropertyChanged += onListChanged;
                vm.VentilationSystemTypes.PropertyChanged += onListChanged;
            };
        }

        private void onListChanged(object sender, PropertyChangedEventArgs args)
        {
            SystemTypeListVM list = (SystemTypeListVM)sender;
            if (args.PropertyName == "ShowErrorMessage" && list.ShowErrorMessage)
            {
                MessageBox.Show(this, list.ErrorMessage, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void onManagerChanged(object sender, PropertyChangedEventArgs args)
        {
            SystemTypeManagerVM vm = (SystemTypeManagerVM)sender;
            if (args.PropertyName != "ShowColorChange" || !vm.ShowColorChange)
            {
                return;
            }
            SystemTypeItemVM item = (SystemTypeItemVM)vm.ShowColorChangeTarget;
            using (System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog())
            {
                if (item.Color != null)
                {
                    dialog.Color = System.Drawing.Color.FromArgb(item.Color.Color.R, item.Color.Color.G, item.Color.Color.B);
                }
                bool ok = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                if (ok)
                {
                    item.Color = new SolidColorBrush(Color.FromRgb(dialog.Color.R, dialog.Color.G, dialog.Color.B));
                    item.IsColorOverride = true;
                    item.CheckEdited();
                }
                vm.ShowColorChangeResult = ok ? 1 : 0;
            }
            // Cleared, so the next colour change is told again.
            vm.ShowColorChange = false;
        }

        /// <summary>
        /// Closes after the OK button's command has applied the edits.
        /// </summary>
        private void onOk(object sender, RoutedEventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() => WindowManager.Close(this, true)));
        }
    }
}
