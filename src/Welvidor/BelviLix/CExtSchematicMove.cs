/*
 * Moves a set of elements in the active view by the vector between two points the user picks,
 * inside one transaction. The elements come from the current selection or from a fresh pick, and
 * only elements that pass the view check can be chosen. The schematic edit helper does the shift
 * and is given the view as well.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ReferenceXMLModel;
using Welvidor.BelviLix.ReferenceXMLModel.GroupItems;
using Welvidor.RevitAPI.Exception;
using Welvidor.RevitAPI.Selection;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Schematic Move command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_schematic_move )]
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.DraftingView,
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Legend,
        ViewType.Detail
    } )]
    public class CExtSchematicMove :
        CExtBaseCommand
    {
        /// <summary>
        /// Moves the selected or picked elements of the view from a picked point to another; the
        /// lines joined to them follow.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            View view = m_document.ActiveView;
            List<Element> elements = CRevSchematicLink.selectedOrPicked(m_uiDocument, e => CRevSchematicEdit.isOfView(view, e), "Pick the symbols to move", true);
            XYZ from = m_uiDocument.Selection.PickPoint("Pick the point to move from");
            // The offset is `to - from`. Picking (0,0,0) and then (10,5,0) moves each element by
            // (10,5,0), and picking the same point twice gives a zero move.
            XYZ to = m_uiDocument.Selection.PickPoint("Pick the point to move to");
            using (Transaction t = new Transaction(m_document, "Schematic Move"))
            {
                t.Start();
                // The view is passed along with the elements, so the helper works within this view
                // only.
                CRevSchematicEdit.move(view, elements, to - from);
                t.Commit();
            }
            // An empty element list still runs the transaction with nothing to move, and the
            // command returns false.
            return elements.Count > 0;
        }
    }
}
