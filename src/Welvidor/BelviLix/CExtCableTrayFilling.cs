/*
 * Creates a new cable tray filling from cable packets, which are conduits. The packets come from
 * the current selection or, if that holds no conduit, from a fresh pick. The first cable tray
 * among the elements supplies the reference size. The work is then handed to the shared filling
 * editor, which receives no earlier configuration and no existing filling shape.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor;
using Welvidor.BelviLix.Command;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitAPI.Element;
using System.Collections.Generic;
using System.Linq;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Electrical;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// With the manual transaction mode Revit opens no transaction for the command, so any model
    /// change must happen inside a transaction started by the code it calls.
    /// </summary>
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.Section, ViewType.DraftingView, ViewType.Legend, ViewType.Detail)]
    [ARevViewWorkPlane(true)]
    [CommandId(CommandId.CableTrayFilling)]
    public class CExtCableTrayFilling : CExtBaseCommand
    {
        #region Constructors
        public CExtCableTrayFilling() : base()
        {
        }
        #endregion

        /// <summary>
        /// The selected cable packets, or those the user picks, fill a new cable tray filling; a
        /// cable tray among them gives its size.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            List<Autodesk.Revit.DB.Element> elements = m_uiDocument.Selection.GetElementIds().Select(m_document.GetElement).ToList();
            // A selection holding even one conduit is used as it stands, trays and other elements
            // included; only a selection with no conduit leads to a new pick.
            if (!elements.OfType<Conduit>().Any())
            {
                // The pick replaces the whole earlier selection, so a tray that was selected
                // beforehand is lost unless it is picked again; the filter lets only conduits and
                // cable trays be picked.
                elements = m_uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(e => e is Conduit || e is CableTray), CRevString.localStr(73688, "Select the cable packets and a cable tray"))
                    .Select(m_document.GetElement).ToList();
            }
            // With no tray among the elements the reference id is null; the edit command passes
            // the stored configuration and shape where this passes the two nulls.
            return CableTrayFilling.edit(m_uiDocument, CableTrayFilling.packets(elements), elements.OfType<CableTray>().FirstOrDefault()?.UniqueId, null, null);
        }
    }
}
