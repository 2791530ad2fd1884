using Autodesk.Revit.Attributes;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalreRen;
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
  {
    /// <summary>
    /// Checks the selected elements, else those in the active view, for clashes of the sources
    /// (ducts, pipes, cable trays and their parts) with the targets (those and the building's);
    /// draws the overlaps in the view, selects the elements that clash and tells how many clashes
    /// there are.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      Dictionary<string, HashSet<string>> objects = null;
      if (ClashInteractionManager.HasPreselectedObject(m_uiDocument))
      {
        ClashInteractionManager.GetPreSelectedClash(m_uiDocument, ref objects);
      }
      else if (!ClashInteractionManager.SelectClashInCurrentView(m_uiDocument, ref objects))
      {
        TaskDialog.Show("BelviLix", "There are no elements to check in the active view.");
        return false;
      }
      RevitClashManager manager = RevitClashManager.GetClashManager();
      manager.UpdateDatabase(m_document, objects, true, true, true, manager.GetClashSettingData().GetRealTimeON(m_document.GetHashCode()));
      List<ClashResult> clashes = manager.GetClashDatabase(m_document).m_clashes;
      HashSet<long> clashing = new HashSet<long>(clashes.SelectMany(c => new[] { c.m_source, c.m_target }).Where(o => o.m_linkId == RevitCommon.CurrentProjectId).Select(o => o.m_elementId));
      if (!ClashInteractionManager.highlightObjects(m_uiDocument, clashing))
      {
        ClashInteractionManager.UnhighlightObjects(m_uiDocument);
      }
      TaskDialog.Show("BelviLix", clashes.Count(c => c.m_isHard) + " hard and " + clashes.Count(c => !c.m_isHard) + " soft clashes found.");
      return true;
    }
  }
}
