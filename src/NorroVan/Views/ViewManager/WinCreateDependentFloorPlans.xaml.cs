/*
 * Code-behind for the dependent floor plan window. Apart from setup, it only keeps a list's last
 * selected item from being clicked off.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelviLix.Plugins.Features1.UI.Models;
using NorroVan.Utils;

namespace NorroVan.Views.ViewManager
{
    /// <summary>
    /// Interaction logic for WinCreateDependentFloorPlans.xaml
    /// </summary>
    public partial class WinCreateDependentFloorPlans : Window
    {
        public WinCreateDependentFloorPlans()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With exactly one item selected, a click on that same item is marked handled, so the
        /// ListBox never processes it and the single selection stays.
        /// </summary>
        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb.SelectedItems.Count == 1)
            {
                // Finds the ListBoxItem under the clicked element; clicks outside any item give
                // null and pass through.
                ListBoxItem lbi = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
                if (lbi != null && lbi.Content == lb.SelectedItem)
                {
                    e.Handled = true;
                }
            }
        }
    }
}
