using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Needs no dataset; view checking stays on.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CmdNodeLinkPipe)]
  [ARevIgnoreViewChecking(false)]
  [ARevDatasetDemand(false)]
  public class CExtConnectionNodePipeLink : CExtBaseCommand
  { }
}
