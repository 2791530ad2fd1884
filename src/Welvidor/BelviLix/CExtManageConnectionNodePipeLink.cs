/*
 * Reports which node a picked piping connection node is linked to and lets the user act on that
 * link. The linked node is looked up first; when there is none, the command says so and fails.
 * Otherwise a task dialog offers two command links: one selects and shows the linked node, the
 * other removes the link inside its own transaction.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Needs no dataset; view checking stays on.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CmdManageConnectionNodePipeLink)]
  [ARevIgnoreViewChecking(false)]
  [ARevDatasetDemand(false)]
  public class CExtManageConnectionNodePipeLink : CExtBaseCommand
  {
    /// <summary>
    /// Tells which node the piping connection node the user picks is linked to, and selects that
    /// node or removes the link, as the user chooses.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      FamilyInstance node = new ConnectionNodeLink(Domain.DomainPiping).pickNode(m_uiDocument, "Select a piping connection node");
      FamilyInstance linked = ConnectionNodeLink.linkedNode(node);
      if (linked == null)
      {
        TaskDialog.Show("BelviLix", "The connection node " + node.Name + " is not linked.");
        return false;
      }
      TaskDialog dialog = new TaskDialog("BelviLix") { MainInstruction = "The connection node " + node.Name + " (" + node.Id + ") is linked to " + linked.Name + " (" + linked.Id + ")." };
      dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Select the linked node");
      dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Remove the link");
      // Show returns the command link that was chosen; closing the dialog returns neither of them.
      switch (dialog.Show())
      {
        case TaskDialogResult.CommandLink1:
          m_uiDocument.Selection.SetElementIds(new List<ElementId> { linked.Id });
          m_uiDocument.ShowElements(linked.Id);
          return true;
        case TaskDialogResult.CommandLink2:
          // The command runs in manual transaction mode, so removing the link needs its own
          // transaction around the model change.
          using (Transaction t = new Transaction(m_document, "Remove Connection Node Link"))
          {
            t.Start();
            ConnectionNodeLink.unlink(node);
            t.Commit();
          }
          return true;
      }
      // Reached when the dialog closes without a choice; nothing is changed and the command
      // reports failure.
      return false;
    }
  }
}
