using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CommonUtils;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.Utility;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitCommonUtils;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

#if MAH
using MagiAuth.Model;
#else
using LicenseType = CommonUtils.License.LicenseType;
#endif

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CmdElemSelFilter)]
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
      Autodesk.Revit.DB.ViewType.ThreeD,
      Autodesk.Revit.DB.ViewType.DraftingView })]
  public class CExtGenericSelectionFilter : CExtBaseCommand
  {
    /// <summary>
    /// Groups the selected elements, or the ones the user picks when nothing is selected, and keeps
    /// selected those of the groups the user leaves ticked.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      ICollection<Autodesk.Revit.DB.ElementId> ids = m_uiDocument.Selection.GetElementIds();
      if (ids.Count == 0)
      {
        ids = m_uiDocument.Selection.PickObjects(ObjectType.Element, "Select the elements to filter").Select(r => r.ElementId).ToList();
      }
      SelectionFilterVM vm = new SelectionFilterVM(m_document, ids);
      if (!showWindow(vm))
      {
        return false;
      }
      m_uiDocument.Selection.SetElementIds(vm.CheckedElementIds());
      return true;
    }

    private static bool showWindow(SelectionFilterVM vm)
    {
      return WindowManager.Instance.ShowWindow(new SelectionFilterWindow(), vm, sm_vmId, true);
    }

    private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
  }
}
