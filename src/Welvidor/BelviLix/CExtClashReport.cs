using Autodesk.Revit.Attributes;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalreRen;
using System.Globalization;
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
  [CommandId(Command.CommandId.NaviswClashReport)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  public class CExtClashReport : CExtBaseCommand
  {
    /// <summary>
    /// Lists the clashes of the last clash check, each with its kind, its depth and the two
    /// elements; checks the whole model first when it has not been checked yet.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      RevitClashManager manager = RevitClashManager.GetClashManager();
      if (!manager.IsInitialized(m_document))
      {
        manager.UpdateDatabaseWithoutSetting(m_document, true);
      }
      List<ClashResult> clashes = manager.GetClashDatabase(m_document).m_clashes;
      IEnumerable<string> lines = clashes.Select((c, i) => (i + 1) + ". " + (c.m_isHard ? "Hard, " + (c.m_depth * 304.8).ToString("0", CultureInfo.InvariantCulture) + " mm deep" : "Soft")
        + ": " + c.m_source.m_description + " / " + c.m_target.m_description);
      TaskDialog.Show("BelviLix", clashes.Count == 0 ? "No clashes." : string.Join("\n", new[] { clashes.Count + " clashes:" }.Concat(lines)));
      return true;
    }
  }
}
