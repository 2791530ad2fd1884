// ******************************** Class CExtManageDataset ********************************
// Class to create a ManageDataset command
// *****************************************************************************************

using Welvidor;
using static MCREV.MrvGlobal;
using static MCREV.CRvtBomAdjust;
using RevitCommonUtilsDotNet;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Models;
using Welvidor.BelviLix.Models.Common;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.InstallationTools;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Feature.Core.IFC;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.SelectionBox;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common.ErrorHandling;
using Welvidor.BelviLix.UIAdapters;
using Welvidor.RevitCommonUtils;
using System.Windows;
using Welvidor.RevitAPI.Element;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Runs in any view and deliberately does not demand a dataset, so it can be used before one
    /// exists.
    /// </summary>
    [ARevIgnoreViewChecking(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [CommandId(CommandId.ManageDataset)]
    // no datasetDemand
    [ARevDatasetDemand(false)]
    public class CExtManageDataset : CExtBaseCommand
    {
        /// <summary>
        /// Lets the user choose the project's dataset among those available; OK names it in
        /// Project Information.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The view model gathers the available datasets for this document.
            CRevManageDatasetVM vm = new CRevManageDatasetVM(m_document);
            // With no datasets a message names the datasets folder and the window is never opened.
            if (vm.Datasets.Count == 0)
            {
                TaskDialog.Show("BelviLix", "There are no datasets: a dataset is a folder in " + CMrvProject.datasetsFolder + ".");
                return false;
            }
            // When showWindow returns false nothing is applied and the command reports failure.
            if (!showWindow(vm))
            {
                return false;
            }
            // apply returns false when the project lacks the BelviLix parameters that store the
            // dataset name, and the message tells the user how to add them.
            if (!vm.apply())
            {
                TaskDialog.Show("BelviLix", "The project's dataset was not kept: the project has no BelviLix parameters. Add them with Add Parameters to Project on the Options' Parameters page.");
                return false;
            }
            return true;
        }

        private static bool showWindow(CRevManageDatasetVM vm)
        {
            // The window is shown with this command's fixed view model id and a true flag.
            return WindowManager.Instance.ShowWindow(new CRevManageDatasetWindow(), vm, sm_vmId, true);
        }

        /// <summary>
        /// Made once per process, so every run of this command uses the same view model id.
        /// </summary>
        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
