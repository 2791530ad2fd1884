/*
 * Runs a loop around a modal selection area window. Each time the user confirms, the chosen
 * operation runs, and the window reopens with the view model's valid-area flag updated. One
 * outline carries across passes and holds the area built so far. Saving writes it and ends the
 * command; closing the window without choosing ends it with false.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using MCREV;
using MCREV_API;
using MCREV_Common;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Selection;
using WPFAPI.Exception;
using RevitCommonUtils;
using Welvidor.BelviLix.GUI.Views.Utilities;
using Welvidor.BelviLix.ReferenceXMLModel.GroupItems;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI.Exception;
using Welvidor.Utilities;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    //! Selection Area command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_selection_area )]
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Section,
        ViewType.ThreeD,
        ViewType.DraftingView,
        ViewType.Legend,
        ViewType.Detail
    } )]
    public class CExtSelectionArea :
        CExtBaseCommand
    {
        /// <summary>
        /// Opens the selection area dialog and carries out the operation chosen there, reopening
        /// the dialog after each step, until the area is saved or the dialog is cancelled. A pick
        /// the user cancels leaves the dialog as it was.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            SelectionAreaVM vm = new SelectionAreaVM(m_document);
            // Null means there is no area yet, and it stays null until an operation produces one.
            Outline outline = null;
            while (showWindow(vm))
            {
                try
                {
                    switch (vm.OperationId)
                    {
                        case SelectionAreaVM.SelectionAreaOperationId.DefineSelectionArea:
                            // Defining an area replaces the outline with whatever the helper
                            // returns, null included.
                            outline = SelectionArea.defineArea(m_uiDocument);
                            break;
                        case SelectionAreaVM.SelectionAreaOperationId.SelectSectionBox:
                            // A null section box result keeps the previous outline. For example,
                            // an area defined on an earlier pass survives this step.
                            outline = SelectionArea.sectionBoxArea(m_uiDocument) ?? outline;
                            break;
                        case SelectionAreaVM.SelectionAreaOperationId.SelectSelectionArea:
                            // Editing replaces the outline with the helper's result, null
                            // included, and the helper also receives the view model.
                            outline = SelectionArea.editArea(m_uiDocument, vm);
                            break;
                        case SelectionAreaVM.SelectionAreaOperationId.SaveChanges:
                            // Saving ends the loop. The command succeeds only when the save
                            // returns an object, and null reports failure.
                            return SelectionArea.save(m_document, vm, outline) != null;
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                }
                // A cancelled pick skips the assignment, so the outline is unchanged and the flag
                // is recomputed to the same value. The window then reopens as it was.
                vm.ValidArea = outline != null;
            }
            // Reached when the user closes the window without choosing an operation, so nothing is
            // saved.
            return false;
        }

        /// <summary>
        /// Shows the dialog; true when the user chose an operation there.
        /// </summary>
        private static bool showWindow(SelectionAreaVM vm)
        {
            // A new window object is built on every pass, while the same id is used each time.
            return WindowManager.Instance.ShowWindow(new SelectionAreaWindow(), vm, sm_vmId, true);
        }

        // Set once per process when the type loads, so the id lasts only for the session.
        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
