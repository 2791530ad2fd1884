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
  [CommandId(Command.CommandId.NaviswClearanceAnalysisSettings)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  public class CExtClearanceAnalysisSettings : CExtBaseCommand
  { }
}
