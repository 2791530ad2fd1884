using System.Collections.ObjectModel;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// An item of a tree: its text, the object it stands for, and the nodes below it. Checking an
    /// item checks all below it; an item that stands for no object, a group, is checked while any node
    /// below it is.
    /// </summary>
    public class TreeItemVM : SimpleItemVM
    {
        public TreeItemVM(TreeVM tree, TreeItemVM parent, string text, object tag) : base(text)
        {
            Tree = tree;
            Parent = parent;
            Tag = tag;
        }

        public TreeVM Tree { get; private set; }

        public TreeItemVM Parent { get; private set; }

        public object Tag { get; private set; }

        public ObservableCollection<TreeItemVM> Nodes { get; } = new ObservableCollection<TreeItemVM>();

        public bool IsExpanded { get => PropertyValue(() => IsExpanded); set => SetPropertyValue(() => IsExpanded, value); }

        public bool IsChecked
        {
            get => PropertyValue(() => IsChecked);
            set
            {
                SetPropertyValue(() => IsChecked, value);
                foreach (TreeItemVM node in Nodes)
                {
                    if (node.IsChecked != value)
                    {
                        node.IsChecked = value;
                    }
                }
                if (Parent != null && Parent.Tag == null)
                {
                    Parent.SetPropertyValue("IsChecked", System.Linq.Enumerable.Any(Parent.Nodes, n => n.IsChecked));
                }
            }
        }
    }
}
