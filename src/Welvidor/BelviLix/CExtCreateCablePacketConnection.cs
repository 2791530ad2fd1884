/*
 * Lets the user pick one cable packet and then any number of devices. Each device is connected to
 * the packet, and the packet's connection lines are then drawn in the active view. All model
 * changes happen inside a single transaction, which starts only after both picks are done. An
 * empty device pick ends the command without touching the model.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;
using Welvidor.BelviLix.Command;
using System.Collections.Generic;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Electrical;

namespace Welvidor.BelviLix
{
    [ARevDatasetDemand(false)]
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.Section)]
    [ARevViewWorkPlane(true)]
    [CommandId(CommandId.CreateCablePacketConnection)]
    public class CExtCreateCablePacketConnection : CExtBaseCommand
    {
        #region Constructors
        public CExtCreateCablePacketConnection():base()
        {
        } // End of constructor
        #endregion // End of constructors

        /// <summary>
        /// Connects the devices the user picks to the cable packet picked first and draws their
        /// connection lines in the active view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The packet is picked first, outside any transaction, so no transaction is open while
            // the user picks.
            CablePacket packet = CablePacket.pick(m_uiDocument);
            // Only elements that CablePacket.canConnect accepts can be picked, and the cast
            // further down relies on every one of them being a family instance.
            IList<Reference> devices = m_uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(CablePacket.canConnect), "Select the devices to connect");
            // Returning false here leaves the model untouched, because no transaction has been
            // started yet.
            if (devices.Count == 0)
            {
                return false;
            }
            // If an exception escapes before Commit, disposing the started transaction rolls back
            // every connection made so far.
            using (Transaction t = new Transaction(m_document, "Create Cable Packet Connection"))
            {
                t.Start();
                foreach (Reference device in devices)
                {
                    packet.connect((FamilyInstance)m_document.GetElement(device));
                }
                // The lines are drawn after the loop, so they include every device connected in
                // this run.
                packet.showConnections(m_document.ActiveView);
                t.Commit();
            }
            return true;
        }
    } // End of class CExtCreateCablePacketConnection
} // End of namespace Welvidor.BelviLix
