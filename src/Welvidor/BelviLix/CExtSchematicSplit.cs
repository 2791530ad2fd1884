/*
 * Lets the user pick a line and splits it at the picked point inside a transaction. Only elements
 * accepted by the line check can be picked, and the point where the pick hit the line becomes the
 * split location.
 */
using Welvidor.BelviLix.Features.Common;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.Views;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    //! Schematic Split command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_split_schematic )]
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Section,
        ViewType.Legend,
        ViewType.Detail,
        ViewType.DraftingView,
        ViewType.ThreeD
    } )]
    public class CExtSchematicSplit :
        CExtBaseCommand
    {
        /// <summary>
        /// Splits the picked line of the view where it is picked; both parts keep its values and
        /// link.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The reference's GlobalPoint is where the pick hit the line, and it is passed below
            // as the split point.
            Reference picked = m_uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(CRevSchematicEdit.isViewLine), "Pick the line where to split it");
            using (Transaction t = new Transaction(m_document, "Schematic Split"))
            {
                t.Start();
                // A null result means no split was made. Returning here, inside the using,
                // disposes the started transaction without a commit, which rolls it back.
                if (CRevSchematicEdit.split(m_document.GetElement(picked), picked.GlobalPoint) == null)
                {
                    TaskDialog.Show("BelviLix", "A line can't be split at its end.");
                    return false;
                }
                t.Commit();
            }
            // Reached only after the split succeeded and was committed.
            return true;
        }
    }
}
