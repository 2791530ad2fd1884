using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;
using NorroVan.Models;

namespace NorroVan.ViewModels
{
    /// <summary>
    /// The dialog that copies rows from a linked model: the links, the chosen link's rows to tick,
    /// and the choice to monitor instead of copying where the rows allow it.
    /// </summary>
    public class SelectedLinkInstanceVm<T> : NotifyPropertyChanged where T : BaseData
    {
        protected LinkDataItems<T> selectedItem;
        private bool m_isCheckMonitor;

        /// <summary>
        /// Asked with the ticked rows before the copy; false keeps the dialog open.
        /// </summary>
        public Predicate<List<T>> PreCheckRepeat;

        public string Title { get; set; }

        public string StyleName { get; set; }

        public string GridTitle { get; set; }

        public bool IsHaveMonitor { get; set; }

        public bool IsCheckMonitor
        {
            get => m_isCheckMonitor;
            set { m_isCheckMonitor = value; OnPropertyChanged(); }
        }

        public List<LinkDataItems<T>> LinkDataItems { get; } = new List<LinkDataItems<T>>();

        public LinkDataItems<T> SelectedItem
        {
            get => selectedItem ?? (selectedItem = LinkDataItems.FirstOrDefault());
            set { selectedItem = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A row's tick: all ticked ticks the link.
        /// </summary>
        public virtual void UpdateMultiCheck(bool bChecked)
        {
            OnPropertyChanged(nameof(SelectedItem));
        }

        public ICommand CopyCommand => new RelayCommand(param =>
        {
            List<T> rows = SelectedItem?.Datas.Where(t => t.IsChecked).ToList() ?? new List<T>();
            if ((IsCheckMonitor || PreCheckRepeat == null || PreCheckRepeat(rows)) && param is Window window)
            {
                window.DialogResult = true;
            }
        }, param => IsCheckMonitor || (SelectedItem?.Datas.Any(t => t.IsChecked) ?? false));
    }
}
