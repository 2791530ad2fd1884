using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Command;
namespace Welvidor.BelviLix
{
  /// <summary>
  /// Placeholder command for adding a sensor; all behaviour comes from the base command.
  /// </summary>
  [ARevDatasetDemand(false)]
  [Journaling(JournalingMode.UsingCommandData)]
  [Transaction(TransactionMode.Manual)]
  [CommandId(CommandId.AddSensor)]
  public class CExtAddPressureSensor : CExtBaseCommand
  {

  }
}
