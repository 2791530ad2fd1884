/*
 * Attached properties for WPF grids: a comparer for each column, used once the grid opts in to
 * custom sorting; a bound list of columns mirrored into the grid; and the selected rows pushed to
 * a two-way bound list. Turning on UseCustomSort hooks the grid's Sorting event. onSorting then
 * replaces the default sort of the grid's default collection view with one that reads each row's
 * sort member by reflection and compares the values with the column's comparer. A grid without the
 * opt-in, or a column with no comparer or no sort member path, keeps WPF's own sorting.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelviLix.Plugins.Features1.UI.Views.Behavior
{
    /// <summary>
    /// Gives a grid column a comparer of its own: sorting the column orders the rows by the values
    /// of its sort member through that comparer.
    /// </summary>
    public static class DataGridExtenders
    {
        public static readonly DependencyProperty CustomSorterProperty =
            DependencyProperty.RegisterAttached("CustomSorter", typeof(IComparer), typeof(DataGridExtenders));

        public static IComparer GetCustomSorter(DataGridColumn column)
        {
            return (IComparer)column.GetValue(CustomSorterProperty);
        }

        public static void SetCustomSorter(DataGridColumn column, IComparer value)
        {
            column.SetValue(CustomSorterProperty, value);
        }

        /// <summary>
        /// Lets the grid's columns sort with their comparers; the XAML sets it on the grid.
        /// </summary>
        public static readonly DependencyProperty UseCustomSortProperty =
            DependencyProperty.RegisterAttached("UseCustomSort", typeof(bool), typeof(DataGridExtenders), new PropertyMetadata(false, onUseCustomSortChanged));

        public static bool GetUseCustomSort(DataGrid grid)
        {
            return (bool)grid.GetValue(UseCustomSortProperty);
        }

        public static void SetUseCustomSort(DataGrid grid, bool value)
        {
            grid.SetValue(UseCustomSortProperty, value);
        }

        private static void onUseCustomSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true subscribes; a later false leaves the handler attached.
            if (d is DataGrid grid && (bool)e.NewValue)
            {
                grid.Sorting += onSorting;
            }
        }

        /// <summary>
        /// The grid shows the columns of the bound list, as they come and go.
        /// </summary>
        public static readonly DependencyProperty BindableColumnsProperty =
            DependencyProperty.RegisterAttached("BindableColumns", typeof(ObservableCollection<DataGridColumn>), typeof(DataGridExtenders), new PropertyMetadata(null, onBindableColumnsChanged));

        public static ObservableCollection<DataGridColumn> GetBindableColumns(DataGrid grid)
        {
            return (ObservableCollection<DataGridColumn>)grid.GetValue(BindableColumnsProperty);
        }

        public static void SetBindableColumns(DataGrid grid, ObservableCollection<DataGridColumn> value)
        {
            grid.SetValue(BindableColumnsProperty, value);
        }

        private static void onBindableColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid grid = (DataGrid)d;
            // A null value, or any other type, empties the grid's columns.
            if (!(e.NewValue is ObservableCollection<DataGridColumn> columns))
            {
                grid.Columns.Clear();
                return;
            }
            // Rebuilds the whole column set on every change instead of applying each change. A
            // list that has been replaced keeps this handler, so the guard below makes its later
            // changes do nothing.
            void fill(object sender, NotifyCollectionChangedEventArgs args)
            {
                // A list the grid no longer shows leaves it alone.
                if (GetBindableColumns(grid) != columns)
                {
                    return;
                }
                grid.Columns.Clear();
                foreach (DataGridColumn column in columns)
                {
                    grid.Columns.Add(column);
                }
            }
            // The first fill passes no event. By the time this callback runs, the attached
            // property already holds the new list, so the guard lets the fill through.
            fill(null, null);
            columns.CollectionChanged += fill;
        }

        /// <summary>
        /// The grid's selected rows, given to the bound list property as a new list on each change.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(IList), typeof(DataGridExtenders),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onSelectedItemsChanged));

        public static IList GetSelectedItems(DataGrid grid)
        {
            return (IList)grid.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(DataGrid grid, IList value)
        {
            grid.SetValue(SelectedItemsProperty, value);
        }

        private static void onSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Subscribes only when the value goes from null to a list. The handler's own writes of
            // a new list therefore never add more handlers.
            if (d is DataGrid grid && e.OldValue == null)
            {
                // Each selection change passes a fresh ArrayList copy, which the two-way default
                // binding pushes to the source.
                grid.SelectionChanged += (s, a) => SetSelectedItems(grid, new ArrayList(grid.SelectedItems));
            }
        }

        private static void onSorting(object sender, DataGridSortingEventArgs e)
        {
            IComparer sorter = GetCustomSorter(e.Column);
            // The cast gives null when the source's default view is not a ListCollectionView. The
            // early return below then leaves WPF's sort in place.
            ListCollectionView view = CollectionViewSource.GetDefaultView(((DataGrid)sender).ItemsSource) as ListCollectionView;
            string path = e.Column.SortMemberPath;
            if (sorter == null || view == null || string.IsNullOrEmpty(path))
            {
                return;
            }
            // Marking the event handled stops the grid from applying its own sort descriptions.
            e.Handled = true;
            // The direction cycles from none or descending to ascending, and from ascending to
            // descending.
            ListSortDirection direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            e.Column.SortDirection = direction;
            // The sign reverses the comparer for descending order. For example, a comparer result
            // of -1 for 3 against 5 becomes 1, so 5 comes first.
            int sign = direction == ListSortDirection.Ascending ? 1 : -1;
            view.CustomSort = System.Collections.Generic.Comparer<object>.Create((a, b) => sign * sorter.Compare(valueOf(a, path), valueOf(b, path)));
        }

        /// <summary>
        /// Finds a public property named exactly as the path. A dotted path such as "A.B" finds
        /// none and yields null, as does a null row.
        /// </summary>
        private static object valueOf(object item, string path)
        {
            return item?.GetType().GetProperty(path)?.GetValue(item);
        }
    }
}
