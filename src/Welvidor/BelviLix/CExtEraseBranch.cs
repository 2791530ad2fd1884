/*
 * Deletes a duct or pipe branch that the user picks near its start, all in one transaction.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.EraseBranch)]
  [ARevDatasetDemand(false)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves, Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting,
    Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves, Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)]
  public class CExtEraseBranch : CExtBaseCommand
  {
    /// <summary>
    /// Deletes the branch the user picks near its start.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      CRevBranch branch = CRevBranch.pick(m_uiDocument, CRevString.localStr(74465, "Select the branch to erase near its start"));
      using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(m_document, CRevString.localStr(74466, "Erase Branch")))
      {
        transaction.Start();
        // Every element of the branch goes in one Delete call, so the erase is a single undo step.
        // Revit also removes elements that depend on them.
        m_document.Delete(branch.elements.ConvertAll(e => e.Id));
        transaction.Commit();
      }
      return true;
    }
  }
}
