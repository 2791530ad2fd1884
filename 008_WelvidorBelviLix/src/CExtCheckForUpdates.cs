using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Update checking runs regardless of the active view type.
  /// </summary>
  [ARevIgnoreViewChecking(true)]
  [CommandId(CommandId.CheckForUpdate)]
  [Transaction(TransactionMode.Manual), Journaling(JournalingMode.UsingCommandData)]
  public class CExtCheckForUpdates : CExtBaseCommand
  {

  }
}
