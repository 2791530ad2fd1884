/*
 * Runs the batch configuration chosen through BatchUtils: the configured commands on each
 * configured model file, in the view types listed on the class.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Command.Batch;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CmdBatchManager)]
  [ARevDatasetDemand(false)]
  [ARevValidViewType(new Autodesk.Revit.DB.ViewType[] {
    Autodesk.Revit.DB.ViewType.FloorPlan,
    Autodesk.Revit.DB.ViewType.CeilingPlan,
    Autodesk.Revit.DB.ViewType.EngineeringPlan,
    Autodesk.Revit.DB.ViewType.AreaPlan,
    Autodesk.Revit.DB.ViewType.Elevation,
    Autodesk.Revit.DB.ViewType.Section,
    Autodesk.Revit.DB.ViewType.ThreeD,
    Autodesk.Revit.DB.ViewType.DraftingView,
    Autodesk.Revit.DB.ViewType.Legend,
    Autodesk.Revit.DB.ViewType.Detail })]
  public class CExtBatchManager : CExtBaseCommand
  {
    /// <summary>
    /// Runs the batchable commands of the batch configuration on each of its model files.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // Both the documents and the commands come from the one configuration that runConfigured
      // passes to the lambda. Whatever runConfigured returns becomes this command's result.
      return BatchUtils.runConfigured(configuration => BatchUtils.run(m_uiApplication, BatchUtils.documents(configuration), BatchUtils.commands(configuration)));
    }
  }
}
