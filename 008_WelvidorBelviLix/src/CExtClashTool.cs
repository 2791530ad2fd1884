using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Needs no dataset; view checking stays on and MEP and architecture system data are used.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(false)]
  [ARevIgnoreViewChecking(false)]
  [CommandId(Command.CommandId.NaviswClashTool)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  public class CExtClashTool : CExtBaseCommand
  { }
}
