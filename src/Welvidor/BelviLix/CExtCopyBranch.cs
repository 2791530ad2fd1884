/*
 * Copies a picked duct or pipe branch so that the copy's root lands on a point the user picks. The
 * copy is made in one transaction and is left selected.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CopyBranch)]
  [ARevDatasetDemand(false)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves, Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting,
    Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves, Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)]
  public class CExtCopyBranch : CExtBaseCommand
  {
    /// <summary>
    /// Copies the branch the user picks near its start so that the copy starts at the point the
    /// user picks next; the copy is selected.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      CRevBranch branch = CRevBranch.pick(m_uiDocument, CRevString.localStr(74460, "Select the branch to copy near its start"));
      // The point is picked before the transaction starts, so cancelling here changes nothing.
      Autodesk.Revit.DB.XYZ point = m_uiDocument.Selection.PickPoint(CRevString.localStr(74461, "Pick the start point of the copy"));
      using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(m_document, CRevString.localStr(74462, "Copy Branch")))
      {
        transaction.Start();
        // The offset is the picked point minus the branch root's origin. Example: root at (10,0,0)
        // and pick at (15,5,0) move every copy by (5,5,0). The new ids replace the current
        // selection.
        m_uiDocument.Selection.SetElementIds(Autodesk.Revit.DB.ElementTransformUtils.CopyElements(m_document, branch.elements.ConvertAll(e => e.Id), point.Subtract(branch.root.Origin)));
        transaction.Commit();
      }
      return true;
    }
  }
}
