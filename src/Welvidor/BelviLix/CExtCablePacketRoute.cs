/*
 * Lets the user pick cable trays and routes one new cable packet along them, using the first
 * conduit type the collector finds. If the project has no conduit type, it reports this and fails
 * before any transaction opens. The packet is built inside one transaction, which is rolled back
 * when the trays cannot form a single run. After the commit, the packet's conduits become the
 * current selection.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;
using Welvidor.Utilities;
using Welvidor.BelviLix.Command;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Electrical;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The cable packet route command class
    /// </summary>
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_Conduit)]
    [ARevVirtualDbContentId(VirtualDataContentId.Pipe)]
    [CommandId(CommandId.CablePacketRoute)]
    public class CExtCablePacketRoute : CExtBaseCommand
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CExtCablePacketRoute()
            : base()
        {
        }
        #endregion

        /// <summary>
        /// Routes a new cable packet, of the project's first conduit type, along the cable trays
        /// the user picks and selects it.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The predicate filter lets only cable trays be picked, so the casts below hold for
            // every reference.
            IList<Reference> picked = m_uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(e => e is CableTray), "Select the cable trays to route the cable packet along");
            // FirstElementId yields InvalidElementId when no conduit type exists, which the check
            // below catches.
            ElementId conduitTypeId = new FilteredElementCollector(m_document).OfClass(typeof(ConduitType)).FirstElementId();
            if (conduitTypeId == ElementId.InvalidElementId)
            {
                TaskDialog.Show("BelviLix", "The project has no conduit type.");
                return false;
            }
            CablePacket packet;
            using (Transaction t = new Transaction(m_document, "Cable Packet Route"))
            {
                t.Start();
                // The trays are passed to the route in the order the user picked them.
                packet = CablePacket.route(m_document, picked.Select(r => (CableTray)m_document.GetElement(r)).ToList(), conduitTypeId);
                if (packet == null)
                {
                    // Rolling back discards anything the route created before it returned null.
                    t.RollBack();
                    TaskDialog.Show("BelviLix", "The cable trays do not join into one run.");
                    return false;
                }
                t.Commit();
            }
            // The selection changes only after the commit, so the conduits it selects are kept in
            // the document.
            m_uiDocument.Selection.SetElementIds(packet.conduits.Select(c => c.Id).ToList());
            return true;
        }
    } // End of class CExtCablePacketRoute

} // End of namespace Welvidor.BelviLix
