using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A list of filters the user ticks, each standing for one bit of its id. A row is shown when a
    /// ticked filter's bit is in the row's filter id. All filters start ticked.
    /// </summary>
    public class CRevFilterListVM : VMBase
    {
        public static CRevFilterListVM genericFilterList(List<SimpleItemVM> items)
        {
            return new CRevFilterListVM(items);
        }

        /// <summary>
        /// The disciplines, each a bit of CRevCategory's discipline masks.
        /// </summary>
        public static CRevFilterListVM disciplineFilterList()
        {
            return new CRevFilterListVM(CRevCategory.disciplines.Select(d => new SimpleItemVM(d.Value, d.Key)).ToList());
        }

        public List<SimpleItemVM> Items { get; private set; }

        public bool ShowSelectAllAndNoneButtons { get => PropertyValue(() => ShowSelectAllAndNoneButtons); private set => SetPropertyValue(() => ShowSelectAllAndNoneButtons, value); }

        public RelayCommand SelectAllCmd { get; private set; }

        public RelayCommand SelectNoneCmd { get; private set; }

        /// <summary>
        /// Called with the bits of the ticked filters whenever they change.
        /// </summary>
        public Action<long> actionChangedFilter { get; set; }

        public void useSelectAllAndNoneButtons()
        {
            ShowSelectAllAndNoneButtons = true;
        }

        /// <summary>
        /// Takes the ticked filters again and tells actionChangedFilter.
        /// </summary>
        public void refresh()
        {
            m_activeBits = Items.Where(i => i.IsSelected).Aggregate(0L, (bits, i) => bits | i.Id);
            actionChangedFilter?.Invoke(m_activeBits);
        }

        /// <summary>
        /// Ticks or unticks the filters whose bit is in the mask, and takes the ticked filters again.
        /// </summary>
        public void setFilterItemStates(long mask, bool ticked)
        {
            m_updating = true;
            Items.Where(i => (i.Id & mask) != 0).ToList().ForEach(i => i.IsSelected = ticked);
            m_updating = false;
            refresh();
        }

        public bool isFilterItemActive(int filterId)
        {
            return (m_activeBits & filterId) != 0;
        }

        private CRevFilterListVM(List<SimpleItemVM> items)
        {
            Items = items;
            foreach (SimpleItemVM item in items)
            {
                item.IsSelected = true;
                item.PropertyChanged += onItemChanged;
            }
            SelectAllCmd = new RelayCommand(p => tickAll(true));
            SelectNoneCmd = new RelayCommand(p => tickAll(false));
            refresh();
        }

        private void tickAll(bool ticked)
        {
            m_updating = true;
            Items.ForEach(i => i.IsSelected = ticked);
            m_updating = false;
            refresh();
        }

        private void onItemChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsSelected" && !m_updating)
            {
                refresh();
            }
        }

        private long m_activeBits;

        private bool m_updating;
    }
}
