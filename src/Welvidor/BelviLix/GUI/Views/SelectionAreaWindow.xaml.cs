using System.ComponentModel;
using System.Windows;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The selection area dialog. Save closes it when the view model accepts the values; a refusal
    /// is shown as the view model's question.
    /// </summary>
    public partial class SelectionAreaWindow : Window
    {
        public SelectionAreaWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) => ((INotifyPropertyChanged)DataContext).PropertyChanged += onPropertyChanged;
        }

        private void onPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            SelectionAreaVM vm = (SelectionAreaVM)DataContext;
            if (args.PropertyName == "AskQuestion" && vm.AskQuestion)
            {
                vm.WarningResult = MessageBox.Show(this, vm.Question, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void onSave(object sender, RoutedEventArgs args)
        {
            ((SelectionAreaVM)DataContext).SaveCommand.Execute(null);
            WindowManager.Close(this, true);
        }
    }
}
