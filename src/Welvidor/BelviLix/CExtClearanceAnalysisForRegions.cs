/*
 * Reports the clearance of rooms, spaces, filled regions and floors in one dialog. The regions
 * come from the current selection or, when none of it qualifies, from the active view. The clash
 * manager then measures them, filling in the clear heights and the elements that stand lower, and
 * updates their colour regions and height texts. Each measured region is then listed with its
 * clear height, the height it needs and its lower elements, all converted from feet to metres.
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
  /// <summary>
  /// Needs no dataset; view checking stays on and MEP and architecture system data are used.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(false)]
  [ARevIgnoreViewChecking(false)]
  [CommandId(Command.CommandId.NaviswClearanceAnalysisForRegions)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  public class CExtClearanceAnalysisForRegions : CExtBaseCommand
  {
    /// <summary>
    /// Analyses the clearance of the selected rooms, spaces, filled regions and floors, else of
    /// those in the active view: writes each one's clear height at its centre and lists, for each,
    /// the height it must keep clear and the elements that stand lower.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // Keyed by the document the regions belong to; a selection fills only the current project's
      // entry.
      Dictionary<string, HashSet<string>> regions = new Dictionary<string, HashSet<string>>();
      // Keeps, by UniqueId, only the selected elements that qualify for a clearance check and are
      // not deleted rooms or spaces.
      HashSet<string> selected = new HashSet<string>(m_uiDocument.Selection.GetElementIds().Select(m_document.GetElement)
        .Where(e => RevitCommon.IsRegionObjectForClearanceCheck(e) && !RevitCommon.IsRoomSpaceDeleted(e as SpatialElement)).Select(e => e.UniqueId));
      // An empty set, including a selection where nothing qualifies, falls back to the regions of
      // the active view.
      if (selected.Count > 0)
      {
        regions.Add(RevitCommon.CurrentProjectId, selected);
      }
      else if (!ClearanceInteractionManager.SelectRegionObjectsInCurrentView(m_uiDocument, true, true, true, ref regions))
      {
        TaskDialog.Show("BelviLix", "There are no rooms, spaces or regions to analyse in the active view.");
        return false;
      }
      RevitClashManager manager = RevitClashManager.GetClashManager();
      Dictionary<string, List<string>> lowElements = new Dictionary<string, List<string>>();
      Dictionary<string, List<string>> deleted = new Dictionary<string, List<string>>();
      Dictionary<string, Dictionary<string, double>> heights = null;
      // heights starts null and is filled through ref, keyed by document and then by region;
      // lowElements and deleted are passed in to be filled as well.
      manager.UpdateDatabase_ClearanceHeight(m_uiDocument, regions, true, null, deleted, lowElements, ref heights, null);
      manager.UpdateColorRegionAndHeightText(m_document, lowElements, deleted, heights, true);

      // The settings' expected height is each region's starting needed height.
      double defaultHeight = manager.GetClearanceSettingData().GetConfigureData(m_document.GetHashCode()).m_expectedHeight;
      List<string> lines = new List<string>();
      foreach (KeyValuePair<string, Dictionary<string, double>> link in heights)
      {
        foreach (KeyValuePair<string, double> region in link.Value)
        {
          string docName = null, des = null;
          ElementId id = null;
          XYZ min = null, max = null;
          ClearanceInteractionManager.GetRegionElementPPs(m_document, link.Key, region.Key, ref docName, ref id, ref des, ref min, ref max, "Floor", "Region");
          double expected = defaultHeight;
          // expected is passed by ref, starting at the default, so this call can replace it for
          // this region.
          manager.GetExpectedHeight(m_document, link.Key, region.Key, ref expected);
          lines.Add((des ?? region.Key) + ": " + meters(region.Value) + " clear, " + meters(expected) + " needed");
          // Lower elements are keyed by document and region joined with "|"; a region with no
          // entry gets no "lower" lines.
          foreach (string low in lowElements.TryGetValue(link.Key + "|" + region.Key, out List<string> ids) ? ids : new List<string>())
          {
            string lowDes = null;
            // docName and id are scratch outputs reused from the region lookup; only the
            // description is shown.
            ClearanceInteractionManager.GetCheckElementPPs(m_document, RevitCommon.CurrentProjectId, low, ref docName, ref id, ref lowDes);
            lines.Add("  lower: " + lowDes);
          }
        }
      }
      TaskDialog.Show("BelviLix", string.Join("\n", lines));
      return true;
    }

    /// <summary>
    /// Internal lengths are in feet: 9 ft gives 2.7432, shown as "2.74 m".
    /// </summary>
    private static string meters(double feet)
    {
      return (feet * 0.3048).ToString("0.00", CultureInfo.InvariantCulture) + " m";
    }
  }
}
