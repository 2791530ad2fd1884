/*
 * Lets the user pick an existing cable tray filling shape and reads back the data stored with it.
 * It then reopens the same editor used to create a filling. The editor receives the surviving
 * packets, the stored reference tray, the stored configuration and the shape itself, so the
 * filling is rebuilt in place rather than added anew. If nothing fit is picked, or the shape
 * yields no data, the command stops with false.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using Welvidor.BelviLix.Features.Electrical;

namespace Welvidor.BelviLix
{
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.Section, ViewType.DraftingView, ViewType.Legend, ViewType.Detail)]
    [ARevViewWorkPlane(true)]
    [CommandId(CommandId.EditCableTrayFilling)]
    public class CExtEditCableTrayFilling : CExtBaseCommand
    {
        /// <summary>
        /// Selects the electrical integration object
        /// </summary>
        /// Selected electrical integration object or null
        Autodesk.Revit.DB.Element selectElement()
        {
            Autodesk.Revit.DB.Element retVal;
            // The using block disposes the selection helper even when the pick throws.
            using(CRevSelection selection = new CRevSelection(m_uiApplication.ActiveUIDocument))
            {
                {
                    var filter = selection.filter;
                    var categoryFilter = new CRevCategoryFilterRule();
                    categoryFilter.addCondition(BuiltInCategory.OST_Casework);

                    filter.addRule(categoryFilter);

                    var direct = new CRevElementTypeFilterRule(typeof(DirectShape));
                    filter.addRule(direct);

                    // The filter is given rules for casework and for the DirectShape element type,
                    // and direct shapes are allowed as well.
                    filter.allowDirectShapes = true;

                    Autodesk.Revit.DB.Element result = selection.selectElement(true, CRevString.localStr(73686, "Select cable layout element"));
                    retVal = result;
                } // End of using
            }

            // Keeps this command object reachable until the selection helper has been disposed.
            GC.KeepAlive(this);

            return retVal;
        }
        /// <summary>
        /// Opens the filling the user selects with the set and cable packets it keeps, and draws it
        /// anew in its place.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The as-cast yields null both when nothing is picked and when the pick is not a
            // DirectShape, and either case ends the command below.
            DirectShape filling = selectElement() as DirectShape;
            CableTrayFillingElementData data = filling == null ? null : CableTrayFilling.read(filling);
            if (data == null)
            {
                return false;
            }
            // Stored packet ids that no longer resolve to an element are dropped, so the filling
            // reopens with only the packets that still exist.
            List<Autodesk.Revit.DB.Element> conduits = data.PacketIds.Select(m_document.GetElement).Where(e => e != null).ToList();
            // The reference tray comes from the stored configuration, not from the current
            // selection.
            return CableTrayFilling.edit(m_uiDocument, CableTrayFilling.packets(conduits), data.ConfigItem.ReferenceCableTrayId, data.ConfigItem, filling);
        }

        #region Constructors
        public CExtEditCableTrayFilling() : base()
        {
        }
        #endregion
    }
}
