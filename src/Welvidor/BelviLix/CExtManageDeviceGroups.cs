/*
 * Two commands open the same groups window through CExtCreateAndUpdateDeviceGroups.showGroups. The
 * flag passed to CRevDeviceGroupsVM is the only difference: false lists device groups and true
 * lists symbol groups. Both are valid in the same ten view types. Neither inspects what the user
 * does in the window; both return true once it has been shown.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using CommonUtils;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Debug;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.Utility;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.GroupDevices)]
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
  public class CExtManageDeviceGroups : CExtBaseCommand
  {
    /// <summary>
    /// Shows the project's device groups to select their members or ungroup them.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // False selects device groups. The view model gets the UI document so the window can act on
      // selections.
      CExtCreateAndUpdateDeviceGroups.showGroups(new CRevDeviceGroupsVM(m_uiDocument, false));
      return true;
    }
  }

  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.GroupSymbols)]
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
  public class CExtManageSymbolGroups : CExtBaseCommand
  {
    /// <summary>
    /// Shows the project's symbol groups to select their members or ungroup them.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // True selects symbol groups; everything else matches the device command.
      CExtCreateAndUpdateDeviceGroups.showGroups(new CRevDeviceGroupsVM(m_uiDocument, true));
      return true;
    }
  }
}
