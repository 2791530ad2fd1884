using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Command class for unhiding conduits
    /// </summary>
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_Conduit)]
    [ARevVirtualDbContentId(VirtualDataContentId.Pipe)]
    [CommandId(CommandId.UnhideConduit)]
    public class CExtUnhideConduit : CExtBaseCommand
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CExtUnhideConduit()
            : base()
        {
        } // End of constructor
        #endregion // End of constructors
    } // End of class CExtUnhideConduit
} // End of namespace Welvidor.BelviLix
