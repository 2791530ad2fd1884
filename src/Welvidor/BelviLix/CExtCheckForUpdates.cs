using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Update checking runs regardless of the active view type.
  /// </summary>
  [ARevIgnoreViewChecking(true)]
  [CommandId(CommandId.CheckForUpdate)]
  [Transaction(TransactionMode.Manual), Journaling(JournalingMode.UsingCommandData)]
  public class CExtCheckForUpdates : CExtBaseCommand
  {
    /// <summary>
    /// Tells whether BelviLix needs an update for the project: it does when the project was last
    /// saved with a newer BelviLix than the one running, as saving stamps its version into Project
    /// Information.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      short running = CRevApplication.version();
      String stamped = "";
      short saved;
      if (m_document.ProjectInformation != null
          && CElementParameters.tryGetValue<String>(m_document.ProjectInformation, CSharedParamId.PROJECT_BELVILIX_INSTALLATION_VERSION, ref stamped)
          && short.TryParse(stamped, out saved) && saved > running)
      {
        TaskDialog.Show("BelviLix", "The project was saved with BelviLix " + saved + ", which is newer than this BelviLix " + running + ": update BelviLix.");
      }
      else
      {
        TaskDialog.Show("BelviLix", "BelviLix " + running + " is up to date for this project.");
      }
      return true;
    }
  }
}
