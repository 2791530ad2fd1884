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
    /// Limited to plan, elevation and section views and needs a view work plane, the same as the
    /// create command.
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
    } // End of class CExtShowCablePacketConnection
} // End of namespace Welvidor.BelviLix
