/*
 * Runs the ductwork sound calculation through the shared CalculationsCommon driver, specialized
 * with CRevDuctWorkSoundCalc. The attributes tie the command to the sources and ductwork layout
 * content of the virtual database.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.Common;
using Welvidor.BelviLix.Features.Calculation;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.GUI.Interfaces;
using Welvidor.BelviLix.Features.ProductInstall;
using Welvidor.BelviLix.UI;
using Revit.Async;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Log;

namespace Welvidor.BelviLix
{
  [ARevDatasetDemand(false)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.UsingCommandData)]
  [Transaction(TransactionMode.Manual)]
  [ARevVirtualDbContentId(VirtualDataContentId.SOURCES, VirtualDataContentId.DUCTWORK_LAYOUT)]
  [CommandId(CommandId.DuctWorkSoundCalcNew)]
  public class CExtDuctWorkSoundCalcNew : CExtBaseCommand
  {
    [return: MarshalAs(UnmanagedType.U1)]
    override private protected bool performCommandTasks()
    {
      CalculationsCommon<CRevDuctWorkSoundCalc> calculations = null;

      calculations = new CalculationsCommon<CRevDuctWorkSoundCalc>(m_uiApplication);

      // Whatever Do returns is passed back as the command's success or failure.
      return (calculations.Do());
    }
  }
}
