using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Update VAV zones
    /// </summary>
    [ARevDatasetDemand(false),
    ARevValidViewType(ViewType.FloorPlan, ViewType.ThreeD, ViewType.CeilingPlan, ViewType.Elevation, ViewType.Section),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitMVentVAVZonesCommand)]
    public class CExtVAVZones : CExtBaseCommand
    {
    }
}
