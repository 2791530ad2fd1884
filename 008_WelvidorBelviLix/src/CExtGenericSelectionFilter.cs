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
  { }
}
