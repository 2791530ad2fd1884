/*
 * Builds a checkable tree of electrical panels for choosing which panels to export, together with
 * a file-browse field for the export target. The constructor stores the top-level panels and then
 * builds the tree from them, which is why the field must be set before InitPanelTree runs. It then
 * expands and checks every node. The OK command is enabled only while the dialog is in use, a file
 * path is entered and at least one top-level panel is checked.
 */
using System.Collections.Generic;
using System.Linq;

using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Utils;
using Welvidor.WPFAPI.Utils;

using Welvidor.BelviLix.Interop.Utils;
using Welvidor.BelviLix.Interop.MessageHandling;

using Welvidor.BelviLix;
using Welvidor.BelviLix.Common;
using BelviLix.Utils;
using MagiQpdAPI;

using Welvidor.BelviLix.Electrical.Element;

namespace Welvidor.BelviLix.ViewModels
{
    public class SelectPanelsVM : WindowVM
    {
        public SelectPanelsVM(List<ElectricalPanel> mainPanels)
        {
            Header = CRevString.localStr(73450, "Panels");
            ExportFileBrowse = new CRevBrowseEditAndButtonVM(CRevString.localStr(73452, "Browse..."));

            this.mainPanels = mainPanels;
            hideButtons = true;

            // Runs after mainPanels is assigned, because InitPanelTree reads and reorders that
            // field. Expanding and checking all nodes makes every panel selected by default.
            selectionTree = InitPanelTree();
            selectionTree.ExpandAllCmd.Execute(null);
            selectionTree.CheckAllCmd.Execute(null);

            OkCommand = new RelayCommand(OkCmdExecute, CanOkCmdExecute);
        }

        public string Header { get => PropertyValue(() => Header); set => SetPropertyValue(() => Header, value); }

        [RestorableProperty()]
        public CRevBrowseEditAndButtonVM ExportFileBrowse { get => PropertyValue(() => ExportFileBrowse); private set => SetPropertyValue(() => ExportFileBrowse, value); }

        private List<ElectricalPanel> mainPanels;
        public TreeVM selectionTree { get => PropertyValue(() => selectionTree); set => SetPropertyValue(() => selectionTree, value); }

        public bool hideButtons { get => PropertyValue(() => hideButtons); set => SetPropertyValue(() => hideButtons, value); }

        public RelayCommand OkCommand { get; private set; }

        /// <summary>
        /// Replaces mainPanels with a copy ordered by name through NaturalStringOrderComparer and
        /// adds one root node per panel. Root panels are added without the IsValidForCalculation
        /// check that CreatePanelVM applies to sub-panels.
        /// </summary>
        public TreeVM InitPanelTree()
        {
            TreeVM treeVM = new TreeVM();
            Welvidor.WPFAPI.Utils.NaturalStringOrderComparer comparer = new Welvidor.WPFAPI.Utils.NaturalStringOrderComparer();
            mainPanels = mainPanels.OrderBy(p => p.Name, comparer).ToList();
            foreach (ElectricalPanel panel in mainPanels)
            {
                TreeItemVM curParent = CreatePanelVM(treeVM, null, panel);
                treeVM.Items.Add(curParent);
            }
            // ItemsView is created after all roots are added, so it wraps the finished Items
            // collection.
            treeVM.ItemsView = new System.Windows.Data.ListCollectionView(treeVM.Items);
            return treeVM;
        }

        /// <summary>
        /// Recursive: each sub-panel that passes IsValidForCalculation gets its own node built the
        /// same way. A sub-panel that fails the check is dropped together with its whole subtree.
        /// The panel object is stored on the node along with its name.
        /// </summary>
        public TreeItemVM CreatePanelVM(TreeVM treeVM, TreeItemVM parentVM, ElectricalPanel panel)
        {
            TreeItemVM panelItem = new TreeItemVM(treeVM, parentVM, panel.Name, panel);

            if (panel.HasSubPanels)
            {
                Welvidor.WPFAPI.Utils.NaturalStringOrderComparer comparer = new Welvidor.WPFAPI.Utils.NaturalStringOrderComparer();
                var orderedPanels = panel.SubPanels.OrderBy(p => p.Name, comparer).ToList();
                foreach (ElectricalPanel subPanel in orderedPanels)
                {
                    if (subPanel.IsValidForCalculation())
                    {
                        panelItem.Nodes.Add(CreatePanelVM(treeVM, panelItem, subPanel));
                    }
                }
            }
            return panelItem;
        }

        private void OkCmdExecute(object param)
        {
            
        }

        /// <summary>
        /// Looks only at the root items of the tree when checking for a selection. Checked state on
        /// nested nodes does not count here.
        /// </summary>
        private bool CanOkCmdExecute(object param)
        {
            if (!InUse)
            {
                return false;
            }

            if (string.IsNullOrEmpty(ExportFileBrowse.TextField))
            {
                return false;
            }

            var selectedPanels = selectionTree.Items.Where(x => x.IsChecked).ToList();
            if (selectedPanels.Count == 0)
            {
                return false;
            }

            return true;
        }

    }
}
