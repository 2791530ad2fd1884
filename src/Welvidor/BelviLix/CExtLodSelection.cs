/*
 * Runs the LodSelection tool on the current UI application, and works in any view type.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Electrical;
using CQpd;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitCommonUtils;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(false)]
  [ARevIgnoreViewChecking(true)]
  [CommandId(Command.CommandId.LodSelection)]
  public class CExtLodSelection : CExtBaseCommand
  {
    [return: MarshalAs(UnmanagedType.U1)]
    private protected override bool performCommandTasks()
    {
      LodSelection lodSelection = new LodSelection(m_uiApplication);
      // The tool's own result becomes the command's result.
      return lodSelection.Do();
    }
  }
}
