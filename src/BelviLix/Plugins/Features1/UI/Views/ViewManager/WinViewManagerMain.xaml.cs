using System.Windows;
using System.Windows.Controls;
using NorroVan.ViewModels.ViewManager;

namespace BelviLix.Plugins.Features1.UI.Views.ViewManager
{
    /// <summary>
    /// The view manager: a tab a kind of view, each with its tool bar and grid of views.
    /// </summary>
    public partial class WinViewManagerMain : Window
    {
        public WinViewManagerMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The row's add button opens the duplicate menu of the tab's grid for the row.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            DataGridBaseVm grid = ((ViewManagerVm)DataContext).SelectedItem?.BaseVm?.DataGridBaseVm;
            object[] parameters = { button, button.DataContext };
            if (grid != null && grid.DuplicateCommand.CanExecute(parameters))
            {
                grid.DuplicateCommand.Execute(parameters);
            }
        }
    }
}
