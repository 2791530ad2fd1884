using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MCR.HVAC.DTO.Parameters;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.HVAC;
using MCR.API.DTO;
using Welvidor.BelviLix.Electrical.Element;
using Welvidor.BelviLix.Electrical.RiserDiagram;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Runs only in a drafting view, needs the dataset loaded and saved under 21626, and needs the
    /// level property array.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [ARevValidViewType(ViewType.DraftingView)]
    [CommandId(CommandId.CmdRiserDiagramCreate)]
    [ARevDatasetDemand(true)]
    [ARevDatasetSaveDemandAttribute(true, 21626)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevPropertyArray(PropertyArrayId.Levels)]
    public class CExtRiserDiagram : CExtBaseCommand
    {
        public CExtRiserDiagram()
        {

        }

        /// <summary>
        /// Draws the riser diagram of every main panel of the model, with its sub panels, into the
        /// active drafting view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            return drawDiagram(m_document, ElectricalPanel.MainPanels(m_document), new Electrical.RiserDiagram.Settings(m_document, TypeOfELVSchematic.NotELVSchematic), "Riser Diagram");
        }

        /// <summary>
        /// Lays out and draws the diagram of the main panels into the active view in one
        /// transaction; with no panel, nothing is drawn.
        /// </summary>
        internal static bool drawDiagram(Document document, List<ElectricalPanel> mainPanels, Electrical.RiserDiagram.Settings settings, string name)
        {
            if (mainPanels.Count == 0)
            {
                TaskDialog.Show("BelviLix", "The model has no electrical panel.");
                return false;
            }
            Diagram diagram = DiagramBuilder.Build(mainPanels, settings);
            using (Transaction t = new Transaction(document, name))
            {
                t.Start();
                diagram.Draw(document.ActiveView);
                t.Commit();
            }
            return true;
        }
    }
}
