using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Features.Common;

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
  {
    /// <summary>
    /// The change segment offset tool runs until the user cancels a pick or the window.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      return new ChangeSegmentOffsetManager(m_uiApplication).Do();
    }
  }
}
