using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.GUI.Utility
{
    /// <summary>
    /// A list of items the user ticks (IsSelected) or makes active (IsActive), shown through a
    /// filter and a text the shown items' names contain. Tells when the ticked items change and
    /// when an item's active state changes (the item is the sender).
    /// </summary>
    public class CRevMultiSelListCollectionView<T> : VMBase where T : SimpleItemVM
    {
        public CRevMultiSelListCollectionView(IEnumerable<T> items)
        {
            Items = items.ToList();
            foreach (T item in Items)
            {
                item.PropertyChanged += onItemChanged;
            }
            Refresh();
        }

        public event EventHandler SelectionChanged;

        public event EventHandler ItemStateChanged;

        public List<T> Items { get; private set; }

        /// <summary>
        /// The items the filter and the filter text let through, in the list's order.
        /// </summary>
        public List<T> VisibleItems { get => PropertyValue(() => VisibleItems); private set => SetPropertyValue(() => VisibleItems, value); }

        public Predicate<object> Filter { get; set; }

        public string FilterCondition
        {
            get => PropertyValue(() => FilterCondition);
            set
            {
                SetPropertyValue(() => FilterCondition, value);
                Refresh();
            }
        }

        public List<T> SelectedItems => Items.Where(i => i.IsSelected).ToList();

        public void Refresh()
        {
            string text = FilterCondition ?? "";
            VisibleItems = Items.Where(i => (Filter == null || Filter(i)) && (i.Text1 ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        /// <summary>
        /// Ticks the items equal to the given ones and unticks the rest; tells of the change when
        /// asked to.
        /// </summary>
        public void SetSelectedItems(IEnumerable<T> items, bool notify)
        {
            List<T> selected = items.ToList();
            select(i => selected.Contains(i), notify);
        }

        /// <summary>
        /// Ticks the shown items.
        /// </summary>
        public void SelectAllItems(bool notify)
        {
            select(i => VisibleItems.Contains(i), notify);
        }

        private void select(Func<T, bool> ticked, bool notify)
        {
            m_updating = true;
            Items.ForEach(i => i.IsSelected = ticked(i));
            m_updating = false;
            if (notify)
            {
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void onItemChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(SimpleItemVM.IsSelected) && !m_updating)
            {
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (args.PropertyName == nameof(SimpleItemVM.IsActive))
            {
                ItemStateChanged?.Invoke(sender, EventArgs.Empty);
            }
        }

        private bool m_updating;
    }
}
