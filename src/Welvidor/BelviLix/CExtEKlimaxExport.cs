/*
 * Reads the current selection and shows a modal dialog, seeded from the state kept in static
 * fields across runs of the command. The dialog state is saved back before the result is checked.
 * If the user confirmed and a target file is needed, it gathers the family instances for the
 * chosen range, writes them to that file and reports how many were exported.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Features.Electrical;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.ViewModels.Utils;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Exports the electrical equipment and devices, the selected ones or the project's, to the
    /// EKlimax file the user names. The dialog's choices are kept for the next export.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevDatasetDemand(false)]
    public class CExtEKlimaxExport : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            ICollection<ElementId> selection = m_uiDocument.Selection.GetElementIds();
            // The flag tells the view model whether anything is selected when the command starts.
            EKlimaxExportVM vm = new EKlimaxExportVM(CRevString.localStr(73452, "Browse..."), selection.Count > 0);
            vm.ApplyRestorableState(sm_state, sm_stateVersion);
            bool ok = showWindow(vm);
            // This runs before the cancel check, so the user's choices are kept even when the
            // dialog is cancelled.
            sm_state = vm.GetRestorableState(sm_stateVersion);
            if (!ok || !vm.IsTargetFileNeeded)
            {
                return false;
            }
            List<FamilyInstance> elements = EKlimaxExport.elements(m_document, selection, vm.Range);
            EKlimaxExport.write(vm.TargetFileBrowser.TextField, elements, vm.NamePrefix, vm.UsePartNumbers);
            TaskDialog.Show("BelviLix", elements.Count + " items exported to " + vm.TargetFileBrowser.TextField + ".");
            return true;
        }

        private static bool showWindow(EKlimaxExportVM vm)
        {
            return WindowManager.Instance.ShowWindow(new EKlimaxExportWindow(), vm, sm_vmId, true);
        }

        /// <summary>
        /// Created once per class load and passed to every call, so each dialog shown by this
        /// command carries the same id.
        /// </summary>
        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();

        private const string sm_stateVersion = "1";

        private static VMState sm_state;
    }
}
