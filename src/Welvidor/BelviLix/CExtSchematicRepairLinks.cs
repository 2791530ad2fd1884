/*
 * Collects the symbols that the link helper reports as broken and clears each one's link by
 * setting it to an empty value, all in one transaction. It then selects those symbols and reports
 * how many there were in a dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.Views;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Schematic Repair Links command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_repair_links )]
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
    public class CExtSchematicRepairLinks :
        CExtBaseCommand
    {
        /// <summary>
        /// Ends the links of the symbols whose model element is gone, and selects them.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            List<Element> broken = CRevSchematicLink.brokenSymbols(m_document);
            // When nothing is broken, the transaction and the selection change are both skipped,
            // so the user's current selection is left alone.
            if (broken.Count > 0)
            {
                using (Transaction t = new Transaction(m_document, "Repair Links"))
                {
                    t.Start();
                    broken.ForEach(s => CRevSchematicLink.setLink(s, ""));
                    t.Commit();
                }
                // The selection is set after the commit, so it shows exactly the symbols that were
                // just unlinked.
                m_uiDocument.Selection.SetElementIds(broken.Select(s => s.Id).ToList());
            }
            TaskDialog.Show("BelviLix", broken.Count == 0 ? "Every symbol's link is whole." : broken.Count + " symbols linked to deleted elements were unlinked.");
            // Returns true in both cases, so an empty result still counts as a completed run.
            return true;
        }
    }
}
