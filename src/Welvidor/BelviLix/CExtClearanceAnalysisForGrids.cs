/*
 * Runs the clash manager's grid clearance-height analysis over the active plan. It then summarises
 * the result as one line per colour band of the document's clearance settings, reading the cell
 * counts back from the view's drawing server.
 */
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
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(false)]
  [ARevIgnoreViewChecking(false)]
  [CommandId(Command.CommandId.NaviswClearanceAnalysisForGrids)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  public class CExtClearanceAnalysisForGrids : CExtBaseCommand
  {
    /// <summary>
    /// Colours a grid over the active plan by its clear height, in the settings' cell size and
    /// bands, writes the bands' legend and tells how many cells fall in each band.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // The pattern match also rejects a null active view, since null is not a ViewPlan.
      if (!(m_document.ActiveView is ViewPlan view))
      {
        TaskDialog.Show("BelviLix", "The clearance analysis for grids works in a plan view.");
        return false;
      }
      RevitClashManager manager = RevitClashManager.GetClashManager();
      // Settings are looked up by the document's hash code, the same key the clearance settings
      // command edits.
      ClearanceConfigureData config = manager.GetClearanceSettingData().GetConfigureData(m_document.GetHashCode());
      // The whole grid range is analysed, with cells of the configured size m_gridSize.
      manager.GridClearanceHeightAnalysis(m_uiDocument, GridRangeOption.All, config.m_gridSize, null, true);
      RevitDirectContext3DRenderingServer server = manager.GetDrawingServer(view);
      // No drawing server for this view means the analysis drew nothing in it.
      if (server == null)
      {
        TaskDialog.Show("BelviLix", "There is nothing to analyse in the plan's height range.");
        return false;
      }
      // A band whose colour was never drawn counts 0 cells. Example line: "255, 0, 0: 12 cells".
      TaskDialog.Show("BelviLix", string.Join("\n", config.m_colorRegionValues.Select(r => r.m_color.GetRed() + ", " + r.m_color.GetGreen() + ", " + r.m_color.GetBlue() + ": "
        + (server.Drawn.TryGetValue(r.m_color, out List<Solid> cells) ? cells.Count : 0).ToString(CultureInfo.InvariantCulture) + " cells")));
      return true;
    }
  }
}
