using System.Collections.ObjectModel;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// A tree of check-box items: its top-level items, each with the nodes below it.
    /// </summary>
    public class TreeVM : VMBase
    {
        public ObservableCollection<TreeItemVM> Items { get; } = new ObservableCollection<TreeItemVM>();
    }
}
