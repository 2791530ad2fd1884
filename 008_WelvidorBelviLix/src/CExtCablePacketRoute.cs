using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;
using Welvidor.Utilities;
using Welvidor.BelviLix.Command;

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
    } // End of class CExtCablePacketRoute

} // End of namespace Welvidor.BelviLix
