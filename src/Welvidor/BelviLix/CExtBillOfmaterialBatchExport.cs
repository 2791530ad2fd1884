/*
 * Runs the bill-of-materials export on every model file of a chosen batch configuration. It uses
 * the pipe and pipe-fitting virtual database declared on the class.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Command.Batch;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitAPI.Common;
using Application = Autodesk.Revit.ApplicationServices.Application;
using CommandId = Welvidor.BelviLix.Command.CommandId;
using Document = Autodesk.Revit.DB.Document;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(true)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves, Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  [CommandId(CommandId.BomBatchExport)]
  public class CExtBillOfMaterialBatchExport : CExtBaseCommand
  {
    /// <summary>
    /// Writes the bill of materials of each model file of the batch configuration beside it.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // The command list is a single new CExtBillOfMaterial, so the configuration's own command
      // list is not used here; only its documents are.
      return BatchUtils.runConfigured(configuration => BatchUtils.run(m_uiApplication, BatchUtils.documents(configuration), new System.Collections.Generic.List<IBatchCommand> { new CExtBillOfMaterial() }));
    }
  }
}
