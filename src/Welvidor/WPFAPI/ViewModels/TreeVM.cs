using System.Collections.ObjectModel;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// A tree of check-box items: its top-level items, each with the nodes below it.
    /// </summary>
    public class TreeVM : VMBase
    {
        public TreeVM()
        {
            ExpandAllCmd = new RelayCommand(p => expand(Items));
            CheckAllCmd = new RelayCommand(p =>
            {
                foreach (TreeItemVM item in Items)
                {
                    item.IsChecked = true;
                }
            });
        }

        public ObservableCollection<TreeItemVM> Items { get; } = new ObservableCollection<TreeItemVM>();

        /// <summary>
        /// The view of the items that the tree shows, sorted or filtered as its owner sets it.
        /// </summary>
        public System.ComponentModel.ICollectionView ItemsView { get => PropertyValue(() => ItemsView); set => SetPropertyValue(() => ItemsView, value); }

        public RelayCommand ExpandAllCmd { get; private set; }

        public RelayCommand CheckAllCmd { get; private set; }

        private static void expand(System.Collections.Generic.IEnumerable<TreeItemVM> items)
        {
            foreach (TreeItemVM item in items)
            {
                item.IsExpanded = true;
                expand(item.Nodes);
            }
        }
    }
}
