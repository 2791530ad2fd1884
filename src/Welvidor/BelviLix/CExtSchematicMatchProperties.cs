/*
 * Lets the user pick one symbol in the active view and then several more, and copies the first
 * one's properties onto each of the others in a single transaction. Both picks use the same view
 * filter, and the result shows whether any target was picked.
 */
using Welvidor.BelviLix.Features.Common;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
    //! Schematic Match Properties command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_schematic_match_properties )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.DraftingView
    } )]
    public class CExtSchematicMatchProperties :
        CExtBaseCommand
    {
        /// <summary>
        /// Gives the symbols picked after the first one its type and values, keeping their links.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            View view = m_document.ActiveView;
            ElementPredicateFilter ofView = new ElementPredicateFilter(e => CRevSchematicEdit.isOfView(view, e));
            // A cancelled pick throws before the transaction starts, so this method changes
            // nothing in that case.
            Element source = m_document.GetElement(m_uiDocument.Selection.PickObject(ObjectType.Element, ofView, "Pick the symbol to match"));
            // Each picked reference is turned into its element up front, so the list can still be
            // counted after the transaction.
            var targets = m_uiDocument.Selection.PickObjects(ObjectType.Element, ofView, "Pick the symbols to change").Select(m_document.GetElement).ToList();
            using (Transaction t = new Transaction(m_document, "Schematic Match Properties"))
            {
                t.Start();
                targets.ForEach(e => CRevSchematicEdit.matchProperties(source, e));
                t.Commit();
            }
            // With no targets, an empty transaction is committed and the command returns false.
            return targets.Count > 0;
        }
    }
}
