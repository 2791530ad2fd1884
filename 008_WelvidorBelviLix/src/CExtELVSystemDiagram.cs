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
        /// Draws the ELV diagram of the main panels, their sub panels and the devices on their
        /// circuits into the active drafting view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            return CExtRiserDiagram.drawDiagram(m_document, ElectricalPanel.MainPanels(m_document), new Electrical.RiserDiagram.Settings(m_document, TypeOfELVSchematic.ELVSchematic), "ELV System Diagram");
        }
    }
}
