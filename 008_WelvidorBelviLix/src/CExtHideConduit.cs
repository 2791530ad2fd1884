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
    /// Command class for hiding conduits
    /// </summary>
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_Conduit)]
    [ARevVirtualDbContentId(VirtualDataContentId.Pipe)]
    [CommandId(CommandId.HideConduit)]
    public class CExtHideConduit : CExtBaseCommand
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CExtHideConduit()
            : base()
        {
        } // End of constructor
        #endregion // End of constructors
    } // End of class CExtHideConduit
} // End of namespace Welvidor.BelviLix
