/*
 * Edits the document's clearance analysis settings in a modal window, and writes them back only
 * when the user confirms.
 */
using Autodesk.Revit.Attributes;
using RalreRen;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(false)]
  [ARevIgnoreViewChecking(false)]
  [CommandId(Command.CommandId.NaviswClearanceAnalysisSettings)]
  [ARevVirtualDbContentId(VirtualDataContentId.SysDataMepAndArc)]
  public class CExtClearanceAnalysisSettings : CExtBaseCommand
  {
    /// <summary>
    /// Opens the clearance analysis's settings of the document; OK keeps them for its analyses.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // The view model wraps the settings object stored under the document's hash code, the key
      // the grid analysis reads.
      ClearanceSettingsVM vm = new ClearanceSettingsVM(RevitClashManager.GetClashManager().GetClearanceSettingData().GetConfigureData(m_document.GetHashCode()));
      if (!showWindow(vm))
      {
        return false;
      }
      // Changes reach the settings only through apply, after OK.
      vm.apply();
      return true;
    }

    private static bool showWindow(ClearanceSettingsVM vm)
    {
      // ShowDialog returns a nullable bool, so both false and null count as cancel.
      return new RalreRen.Views.ClearanceSettingsWindow { DataContext = vm }.ShowDialog() == true;
    }
  }
}
