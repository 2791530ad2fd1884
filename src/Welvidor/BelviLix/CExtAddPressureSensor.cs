using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Command;
namespace Welvidor.BelviLix
{
  /// <summary>
  /// Adds a sensor where the user picks on a duct or pipe: the family Pressure Sensor, loaded from
  /// Families/Pressure Sensor.rfa beside the add-in when the project has none.
  /// </summary>
  [ARevDatasetDemand(false)]
  [Journaling(JournalingMode.UsingCommandData)]
  [Transaction(TransactionMode.Manual)]
  [CommandId(CommandId.AddSensor)]
  public class CExtAddPressureSensor : CExtBaseCommand
  {
    private protected override bool performCommandTasks()
    {
      CRevModellingUtil.placeOnCurve(m_uiDocument, "Pressure Sensor", CRevString.localStr(74531, "Add Pressure Sensor"));
      return true;
    }
  }
}
