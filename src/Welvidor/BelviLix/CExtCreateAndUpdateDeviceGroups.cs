using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using CommonUtils;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Debug;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Utility;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitCommonUtils;
namespace Welvidor.BelviLix
{
  /// <summary>
  /// Needs no dataset and runs in the same views as the group management commands.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.UpdateDeviceGroups)]
  [ARevDatasetDemand(false)]
  [ARevValidViewType(new Autodesk.Revit.DB.ViewType[] {
      Autodesk.Revit.DB.ViewType.FloorPlan,
      Autodesk.Revit.DB.ViewType.CeilingPlan,
      Autodesk.Revit.DB.ViewType.EngineeringPlan,
      Autodesk.Revit.DB.ViewType.AreaPlan,
      Autodesk.Revit.DB.ViewType.Elevation,
      Autodesk.Revit.DB.ViewType.Section,
      Autodesk.Revit.DB.ViewType.Legend,
      Autodesk.Revit.DB.ViewType.Detail,
      Autodesk.Revit.DB.ViewType.DraftingView,
      Autodesk.Revit.DB.ViewType.ThreeD })]
  public class CExtCreateAndUpdateDeviceGroups : CExtBaseCommand
  {
    /// <summary>
    /// Groups the selected devices or symbols, or those the user picks; a group among them, or one
    /// that holds one of them, is updated to hold them all. The group is selected.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      ICollection<ElementId> ids = m_uiDocument.Selection.GetElementIds();
      if (ids.Count == 0)
      {
        ids = m_uiDocument.Selection.PickObjects(ObjectType.Element, "Select the devices to group").Select(r => r.ElementId).ToList();
      }
      Group group = CRevDeviceGroups.createOrUpdate(m_document, ids);
      if (group == null)
      {
        TaskDialog.Show("BelviLix", "Select the devices or symbols to group.");
        return false;
      }
      m_uiDocument.Selection.SetElementIds(new List<ElementId> { group.Id });
      return true;
    }

    /// <summary>
    /// Shows the device or symbol groups' window.
    /// </summary>
    internal static void showGroups(CRevDeviceGroupsVM vm)
    {
      WindowManager.Instance.ShowWindow(new CRevDeviceGroupsWindow(), vm, null, true);
    }
  }
}
