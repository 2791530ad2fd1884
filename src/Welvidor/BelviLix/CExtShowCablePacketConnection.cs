/*
 * Draws the connection lines of one cable packet the user picks, in the active view only. The pick
 * happens first, outside any transaction, and the drawing is wrapped in its own transaction.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Features.Electrical;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The allowed view types are the same six as for the create-connection command, which draws
    /// the same lines.
    /// </summary>
    [ARevDatasetDemand(false)]
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.Section)]
    [ARevViewWorkPlane(true)]
    [CommandId(CommandId.ShowCablePacketConnection)]
    public class CExtShowCablePacketConnection : CExtBaseCommand
    {
        #region Constructors
        public CExtShowCablePacketConnection():base()
        {
        } // End of constructor
        #endregion // End of constructors

        /// <summary>
        /// Draws the connection lines of the cable packet the user picks in the active view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            CablePacket packet = CablePacket.pick(m_uiDocument);
            using (Transaction t = new Transaction(m_document, "Show Cable Packet Connection"))
            {
                t.Start();
                // ActiveView is read here, after the pick, so the lines go into whichever view is
                // active when drawing starts.
                packet.showConnections(m_document.ActiveView);
                t.Commit();
            }
            return true;
        }
    } // End of class CExtShowCablePacketConnection
} // End of namespace Welvidor.BelviLix
