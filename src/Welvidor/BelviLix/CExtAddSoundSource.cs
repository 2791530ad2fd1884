using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Adds a sound source where the user picks on a duct or pipe: the family Sound Source, loaded from
  /// Families/Sound Source.rfa beside the add-in when the project has none.
  /// </summary>
  [ARevDatasetDemand(false)]
  [Journaling(JournalingMode.UsingCommandData)]
  [Transaction(TransactionMode.Manual)]
  [CommandId(CommandId.AddSource)]
  public class CExtAddSoundSource : CExtBaseCommand
  {
    private protected override bool performCommandTasks()
    {
      CRevModellingUtil.placeOnCurve(m_uiDocument, "Sound Source", CRevString.localStr(74531, "Add Sound Source"));
      return true;
    }
  }
}
