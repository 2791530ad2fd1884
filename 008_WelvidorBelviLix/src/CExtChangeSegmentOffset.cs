using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// View checking stays on; the virtual database holds only duct terminals.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(false)]
  [ARevIgnoreViewChecking(false)]
  [CommandId(Command.CommandId.CmdChangeSegmentOffset)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_DuctTerminal)]
  public class CExtChangeSegmentOffset : CExtBaseCommand
  { }
}
