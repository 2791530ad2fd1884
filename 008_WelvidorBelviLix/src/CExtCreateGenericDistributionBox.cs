using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Create generic distribution box.
    /// </summary>
    [ARevDatasetDemand(true),
    ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitMElDistributionBoxCommand)]
    public class CExtCreateGenericDistributionBox : CExtBaseCommand
    {
    }
}
