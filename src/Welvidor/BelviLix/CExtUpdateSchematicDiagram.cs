/*
 * Updates a schematic drafting view from the project's parameter mappings. It reads the mappings
 * and stops with a message when there are none. Otherwise it runs the view update inside one
 * transaction and reports the count that the update returns.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using MCR.API.Operations.Commands;
using MCR.API.Operations.Context;
using MCR.API.Services;
using MCR.HVAC.DTO.Parameters;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Controller;
using Welvidor.BelviLix.GroupsAndViews.View;
using Welvidor.BelviLix.LogicalSystems;
using MCR.API.DTO;

namespace Welvidor.BelviLix
{
    [Transaction(TransactionMode.Manual)]
    [ARevValidViewType(ViewType.DraftingView)]
    [CommandId(CommandId.CmdSchematDiagramUpdate)]
    [ARevDatasetDemand(true)]
    [ARevDatasetSaveDemandAttribute(true, 21627)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevPropertyArray(PropertyArrayId.Levels)]
    public class CExtUpdateSchematicDiagram : CExtBaseCommand
    {
        public CExtUpdateSchematicDiagram()
        {
        }

        /// <summary>
        /// Copies the values the schematic settings map between the view's symbols and their
        /// model elements, in one transaction, and tells how many were written.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            var mappings = CRevSchematicSettings.read(m_document);
            // With no mappings the command fails before any transaction opens, so the document
            // stays unchanged.
            if (mappings.Count == 0)
            {
                TaskDialog.Show("BelviLix", "The project maps no parameters. Map them in Schematic Settings first.");
                return false;
            }
            int written;
            // Commit runs only if update returns without throwing. Disposing a started transaction
            // that was not committed rolls it back.
            using (Transaction t = new Transaction(m_document, "Update Schematic Diagram"))
            {
                t.Start();
                written = CRevSchematicDiagram.update(m_document.ActiveView, mappings);
                t.Commit();
            }
            // The count is update's return value, so 12 shows "The schematic got 12 values."
            TaskDialog.Show("BelviLix", "The schematic got " + written + " values.");
            return true;
        }

    }
}
