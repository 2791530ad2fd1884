/*
 * Runs ductwork sizing by building the shared CalculationsCommon driver, specialized with
 * CRevDuctWorkSizing, on the UI application. The attributes tie the command to the ductwork layout
 * and layout-changes content of the virtual database.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Features.Calculation;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.GUI.Interfaces;
using Welvidor.BelviLix.Features.ProductInstall;
using Welvidor.BelviLix.Log;
using Welvidor.BelviLix.UI;
using Welvidor.BelviLix.Common.Revit;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Common.Element;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
  [ARevDatasetDemand(false)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.UsingCommandData)]
  [ARevVirtualDbContentId(VirtualDataContentId.DUCTWORK_LAYOUT_CHANGES, VirtualDataContentId.DUCTWORK_LAYOUT)]
  [Transaction(TransactionMode.Manual)]
  [CommandId(CommandId.DuctWorkSizingNew)]
  public class CExtDuctWorkSizingNew : CExtBaseCommand
  {
    [return: MarshalAs(UnmanagedType.U1)]
    override private protected bool performCommandTasks()
    {
      CalculationsCommon<CRevDuctWorkSizing> calculations = null;

      calculations = new CalculationsCommon<CRevDuctWorkSizing>(m_uiApplication);

      // The result of Do becomes the command's result, so a failed sizing run reports failure to
      // the command base.
      return (calculations.Do());
    }
  }
}
