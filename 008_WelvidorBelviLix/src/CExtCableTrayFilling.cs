using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor;
using Welvidor.BelviLix.Command;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Demands the dataset and also allows drafting, legend and detail views besides model views; a
    /// view work plane is still required.
    /// </summary>
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.Section, ViewType.DraftingView, ViewType.Legend, ViewType.Detail)]
    [ARevViewWorkPlane(true)]
    [CommandId(CommandId.CableTrayFilling)]
    public class CExtCableTrayFilling : CExtBaseCommand
    {
        #region Constructors
        /// <summary>
        /// Behaviour is driven entirely by the base class according to these attributes.
        /// </summary>
        public CExtCableTrayFilling() : base()
        {
        }
        #endregion
    }
}
