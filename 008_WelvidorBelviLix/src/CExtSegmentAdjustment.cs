using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using MCREV_Interop;

namespace Welvidor.BelviLix
{
   /// <summary>
   /// Segment adjustment is allowed in plan, ceiling, area, engineering, section, detail and 3D
   /// views; its behaviour is inherited from CExtBaseCommand.
   /// </summary>
   [ARevValidViewType(ViewType.FloorPlan, ViewType.ThreeD, ViewType.CeilingPlan, ViewType.AreaPlan, ViewType.EngineeringPlan, ViewType.Section, ViewType.Detail)]
   [ARevDatasetDemand(false)]
   [Transaction(TransactionMode.Manual)]
   [CommandId(CommandId.PipeWorkSegmentAdjustment)]
   [Journaling(JournalingMode.NoCommandData)]
   public class CExtSegmentAdjustment : Command.CExtBaseCommand
   {
   }
}
