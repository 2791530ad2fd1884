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

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Runs only in plan, elevation and section views, and needs a work plane set on the active
    /// view.
    /// </summary>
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
        /// <summary>
        /// All command behaviour comes from the base class according to the attributes above.
        /// </summary>
        public CExtCreateCablePacketConnection():base()
        {
        } // End of constructor
        #endregion // End of constructors
    } // End of class CExtCreateCablePacketConnection
} // End of namespace Welvidor.BelviLix
