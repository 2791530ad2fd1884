/*
 * Attached property that lets a view model list follow a ListBox's selected items. Binding a list
 * copies its items into the selection and hooks SelectionChanged. From then on, items the user
 * selects are added to the list and items they deselect are removed.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace NorroVan.Views.ViewManager
{
    public class ListBoxHelper
    {
        /// <summary>
        /// Binds two-way by default; OnSelectedItemsChanged runs whenever a new list is assigned.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(IList), typeof(ListBoxHelper), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnSelectedItemsChanged));

        public static IList GetSelectedItems(DependencyObject obj)
        {
            return (IList)obj.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(DependencyObject obj, IList value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Relays user selection changes from the ListBox into the bound list.
        /// </summary>
        private static void OnlistBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IList list = GetSelectedItems(sender as DependencyObject);
            foreach (var item in e.AddedItems)
            {
                list.Add(item);
            }
            foreach (var item in e.RemovedItems)
            {
                // A removed item is taken out only while the list holds more than one entry. For
                // example, if the list is [A] and A is deselected, Count is 1, so A stays.
                if (list.Count > 1)
                {
                    list.Remove(item);
                }
            }
        }

        /// <summary>
        /// Only a ListBox in SelectionMode.Multiple is handled; any other target or mode is
        /// ignored.
        /// </summary>
        private static void OnSelectedItemsChanged(
          DependencyObject target,
          DependencyPropertyChangedEventArgs e)
        {
            ListBox listBox = target as ListBox;
            if (listBox != null && listBox.SelectionMode == SelectionMode.Multiple)
            {
                if (e.OldValue != null)
                {
                    // Detaching the handler before the selection is rebuilt keeps the copy below
                    // from echoing back into the list.
                    listBox.SelectionChanged -= OnlistBoxSelectionChanged;
                }

                IList list = e.NewValue as IList;
                // The previous selection is cleared even when the new value is null.
                listBox.SelectedItems.Clear();
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        listBox.SelectedItems.Add(item);
                    }
                    // The handler is attached only when a list is present, so a null list leaves
                    // the selection unsynced.
                    listBox.SelectionChanged += OnlistBoxSelectionChanged;
                }
            }
        }
    }
}
