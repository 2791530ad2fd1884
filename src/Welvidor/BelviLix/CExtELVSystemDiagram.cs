using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Controller;
using Welvidor.BelviLix.ELV.Tray;
using Welvidor.BelviLix.GroupsAndViews.View;
using Welvidor.BelviLix.LogicalSystems;
using MCR.ELV.IFS.IFContainer;
using MCR.API.Services;
using MCR.API.Operations.Commands;
using MCR.API.Operations.Context;
using MCR.ELV.DTO.Parameters;
using MCR.HVAC.DTO.Parameters;
using MCR.API.DTO;
using Welvidor.BelviLix.Electrical.Element;
using Welvidor.BelviLix.Electrical.RiserDiagram;
using System.Collections.Generic;
using System.Linq;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Same view, dataset and level demands as the riser diagram, but the dataset save id is 21627,
    /// which it shares with the schematic update command.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [ARevValidViewType(ViewType.DraftingView)]
    [CommandId(CommandId.CmdELVSystemDiagramCreate)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevDatasetDemand(true)]
    [ARevDatasetSaveDemandAttribute(true, 21627)]
    [ARevPropertyArray(PropertyArrayId.Levels)]
    public class CExtELVSystemDiagram : CExtBaseCommand
    {
        /// <summary>
        /// Empty constructor; behaviour is set by the attributes and the base command.
        /// </summary>
        public CExtELVSystemDiagram()
        {
        }

        /// <summary>
        /// Lets the user choose main panels and draws their ELV diagram: the panels, their sub
        /// panels and the devices on their circuits, into the active drafting view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            List<ElectricalPanel> mainPanels = ElectricalPanel.MainPanels(m_document);
            if (mainPanels.Count == 0)
            {
                return draw(m_document, mainPanels);
            }
            SelectPanelsVM vm = new SelectPanelsVM(mainPanels);
            if (!showWindow(vm))
            {
                return false;
            }
            List<ElectricalPanel> chosen = chosenPanels(vm.selectionTree);
            return chosen.Count > 0 && draw(m_document, chosen);
        }

        /// <summary>
        /// The main panels of the panel choice that are ticked or have a ticked panel under them, each
        /// without the sub panels that have neither.
        /// </summary>
        internal static List<ElectricalPanel> chosenPanels(TreeVM tree)
        {
            return tree.Items.Where(ticked).Select(i => (ElectricalPanel)i.Tag).ToList();
        }

        /// <summary>
        /// Whether the item or a panel under it is ticked; leaves the sub panels of which neither is out of its panel.
        /// </summary>
        private static bool ticked(TreeItemVM item)
        {
            bool any = item.IsChecked;
            foreach (TreeItemVM node in item.Nodes)
            {
                if (ticked(node))
                {
                    any = true;
                }
                else
                {
                    ((ElectricalPanel)item.Tag).SubPanels.Remove((ElectricalPanel)node.Tag);
                }
            }
            return any;
        }

        /// <summary>
        /// Draws the ELV diagram of the main panels into the active drafting view.
        /// </summary>
        internal static bool draw(Document document, List<ElectricalPanel> mainPanels)
        {
            return CExtRiserDiagram.drawDiagram(document, mainPanels, new Electrical.RiserDiagram.Settings(document, TypeOfELVSchematic.ELVSchematic), "ELV System Diagram");
        }

        private static bool showWindow(SelectPanelsVM vm)
        {
            return WindowManager.Instance.ShowWindow(new SelectPanelsWindow(), vm, sm_vmId, true);
        }

        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
