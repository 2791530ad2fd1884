/*
 * Exports a bill of materials for the pipe and pipe-fitting categories named in the class's
 * virtual-database attribute. The same class runs interactively and, as an IBatchCommand, inside a
 * batch, where m_inBatch suppresses its dialog.
 */
using Autodesk.Revit.Attributes;
using CQpd;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Command.Batch;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitAPI.Common;
using System.Runtime.CompilerServices;
using CommandId = Welvidor.BelviLix.Command.CommandId;
using CreateBom = global::CreateBom;

namespace Welvidor.BelviLix
{
  [BatchableCommand("02CD83CE-ABB3-42a7-8442-C319693421B6", CommandId.ExportBom, OptionsRequired = false)]
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(true)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves, Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  [CommandId(CommandId.ExportBom)]
  public class CExtBillOfMaterial : CExtBaseCommand, IBatchFeature, IBatchCommand
  {
    /// <summary>
    /// Batch runs of this command log to the default "BOM" log location and carry the command's
    /// environment demands.
    /// </summary>
    public virtual BatchCommandContext GetBatchExecutionContext()
    {
      return new BatchCommandContext(this, BatchUtils.DefaultLogFileLocation("BOM"), environmentDemands);
    }

    /// <summary>
    /// Writes the bill of materials of the categories of the command's virtual database beside
    /// the project and tells where, unless it runs in a batch.
    /// </summary>
    private protected override unsafe bool performCommandTasks()
    {
      // The categories are read from the attributes of the runtime type via GetType(), so a
      // subclass with its own category attribute exports those categories instead.
      string file = CRevBOM.export(m_document, m_rdocument.datasetProject(), Developer.CRevVirtualDb.categories(GetType()));
      // In a batch run no dialog is shown; the export still happens and the command still returns
      // true.
      if (!m_inBatch)
      {
        Autodesk.Revit.UI.TaskDialog.Show("BelviLix", "The bill of materials is in " + file + ".");
      }
      return true;
    }
  }
}
