using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Cleans the project up for handing it over: generalizes its product families and may leave it
    /// one new revision. Runs in any view, without a dataset.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevDatasetDemand(false)]
    [ARevIgnoreViewChecking(true)]
    public class CExtProjectCleanUp : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            CRevProjectCleanUpVM vm = new CRevProjectCleanUpVM();
            if (!showWindow(vm))
            {
                return false;
            }
            TaskDialog.Show("BelviLix", vm.apply(m_document));
            return true;
        }

        private static bool showWindow(CRevProjectCleanUpVM vm)
        {
            return WindowManager.Instance.ShowWindow(new CRevProjectCleanUpWindow(), vm, sm_vmId, true);
        }

        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
