using System.ComponentModel;
using System.Windows;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The Options. The view model's questions (an incomplete data folder, removing the parameters,
    /// changing the project's standard) are asked here and answered in its warningResult; its
    /// command selection opens the contextual tab's commands.
    /// </summary>
    public partial class CRevOptionsWindow : Window
    {
        public CRevOptionsWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                CRevOptionsVM vm = (CRevOptionsVM)DataContext;
                vm.PropertyChanged += onPropertyChanged;
                vm.commandSelection.PropertyChanged += onCommandSelectionChanged;
            };
        }

        private void onPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            CRevOptionsVM vm = (CRevOptionsVM)sender;
            string question = null;
            if (args.PropertyName == "showDataFolderWarning" && vm.showDataFolderWarning)
            {
                question = "The folder has no FamilyTemplates and Design folders. Use it as the data folder anyway?";
            }
            else if (args.PropertyName == "confirmRemoveParams" && vm.confirmRemoveParams)
            {
                question = "Remove BelviLix's parameters, and the values they hold, from the project?";
            }
            else if ((args.PropertyName == "confirmDomesticWaterStandardChange" && vm.confirmDomesticWaterStandardChange)
                || (args.PropertyName == "confirmSewerStandardChange" && vm.confirmSewerStandardChange))
            {
                question = "The project's results were calculated with this standard. Change the standard?";
            }
            if (question != null)
            {
                vm.warningResult = MessageBox.Show(this, question, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            }
        }

        private void onCommandSelectionChanged(object sender, PropertyChangedEventArgs args)
        {
            CRevCommandSelectionVM selection = (CRevCommandSelectionVM)sender;
            if (args.PropertyName == "IsOpen" && selection.IsOpen)
            {
                CRevCommandSelectionWindow window = new CRevCommandSelectionWindow { Owner = this, DataContext = selection };
                selection.DialogResult = (int)(window.ShowDialog() == true ? CRevDialogModelResult.DMR_OK : CRevDialogModelResult.DMR_CANCEL);
                selection.IsOpen = false;
            }
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
