/*
 * Shows the node linked to an electrical connection node that the user picks, in a window with
 * both nodes' parameters and the type preview. Confirming selects and zooms to the linked node.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CmdManageConnectionNodeLink)]
  [ARevIgnoreViewChecking(false)]
  [ARevDatasetDemand(false)]
  public class CExtManageConnectionNodeLink : CExtBaseCommand
  {
    /// <summary>
    /// Shows the node that the electrical connection node the user picks is linked to, with its
    /// parameters and preview; OK selects that node.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      FamilyInstance node = new ConnectionNodeLink(Domain.DomainElectrical).pickNode(m_uiDocument, "Select an electrical connection node");
      // An unlinked node ends the command with a message and false.
      FamilyInstance linked = ConnectionNodeLink.linkedNode(node);
      if (linked == null)
      {
        TaskDialog.Show("BelviLix", "The connection node " + node.Name + " is not linked.");
        return false;
      }
      // Cancelling the window leaves the selection untouched.
      if (!showWindow(viewModel(linked)))
      {
        return false;
      }
      m_uiDocument.Selection.SetElementIds(new List<ElementId> { linked.Id });
      // ShowElements brings the linked node into view after it has been selected.
      m_uiDocument.ShowElements(linked.Id);
      return true;
    }

    /// <summary>
    /// The node's instance and type parameters by name, its family and type names and its type's
    /// preview.
    /// </summary>
    internal static ShowElecConnNodeVM viewModel(FamilyInstance node)
    {
      // The preview is requested at 128 by 128 pixels. The instance and type parameter lists are
      // built the same way.
      return new ShowElecConnNodeVM(items(node), items(node.Symbol), node.Symbol.FamilyName, node.Symbol.Name, node.Symbol.GetPreviewImage(new System.Drawing.Size(128, 128)));
    }

    private static List<ParameterAndValueItemVM> items(Element element)
    {
      // Parameters are sorted by name. String parameters show their raw text and others their
      // formatted value, and a null value becomes an empty string.
      return element.GetOrderedParameters().OrderBy(p => p.Definition.Name)
        .Select(p => new ParameterAndValueItemVM(p.Definition.Name, (p.StorageType == StorageType.String ? p.AsString() : p.AsValueString()) ?? string.Empty)).ToList();
    }

    private static bool showWindow(ShowElecConnNodeVM vm)
    {
      return WindowManager.Instance.ShowWindow(new ShowElecConnNodeWindow(), vm, sm_vmId, true);
    }

    /// <summary>
    /// One id per loaded class, passed to WindowManager with every window this command opens.
    /// </summary>
    private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
  }
}
