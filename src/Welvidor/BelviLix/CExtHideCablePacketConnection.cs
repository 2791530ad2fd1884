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
    /// Unlike the show command, this ignores view checks, so hiding works from any view.
    /// </summary>
    [ARevDatasetDemand(false)]
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevIgnoreViewChecking(true)]
    [CommandId(CommandId.HideCablePacketConnection)]
    public class CExtHideCablePacketConnection : CExtBaseCommand
    {
        #region Constructors
        public CExtHideCablePacketConnection():base()
        {
        } // End of constructor
        #endregion // End of constructors

        /// <summary>
        /// Deletes the connection lines of the cable packet the user picks from every view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            CablePacket packet = CablePacket.pick(m_uiDocument);
            using (Transaction t = new Transaction(m_document, "Hide Cable Packet Connection"))
            {
                t.Start();
                packet.hideConnections();
                t.Commit();
            }
            return true;
        }
    } // End of class CExtHideCablePacketConnection
} // End of namespace Welvidor.BelviLix
