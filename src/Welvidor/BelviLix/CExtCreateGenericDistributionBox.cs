/*
 * Places one generic distribution box in a plan view. A view model is seeded from the first
 * selected MEP curve or existing box, the dialog is shown, and then the user picks a point where
 * the box is created at the active view's level. The view model carries every value from the
 * selection through the dialog to GenericDistributionBox.create. The update command reuses
 * showWindow, so both commands share one window id.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Linq;
using Welvidor.BelviLix.Features.Electrical;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Create generic distribution box.
    /// </summary>
    [ARevDatasetDemand(true),
    ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitMElDistributionBoxCommand)]
    public class CExtCreateGenericDistributionBox : CExtBaseCommand
    {
        /// <summary>
        /// The user gives the box's sizes, height and classification, a selected segment or box
        /// suggesting them, and picks its place in the plan.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            GenericDistributionBoxVM vm = new GenericDistributionBoxVM(m_document, m_uiDocument, GenericDistributionBox.PartClassId);
            // Only the first selected element that is an MEP curve or a box counts. If nothing
            // suitable is selected, the reference stays null.
            Autodesk.Revit.DB.Element selected = m_uiDocument.Selection.GetElementIds().Select(m_document.GetElement).FirstOrDefault(e => e is MEPCurve || GenericDistributionBox.isBox(e));
            // A curve describes itself, while a box is described by its family type, so suggested
            // dimensions come from the type.
            CRevDetailedElement reference = selected == null ? null : new CRevDetailedElement(selected is MEPCurve ? selected : ((FamilyInstance)selected).Symbol);
            vm.SetReferencedDimensionValues(reference);
            double elevation = 0.0;
            // Elevation is suggested only for a curve, and only when getElevation succeeds; it is
            // converted to millimetres and centred.
            if (selected is MEPCurve && new CRevCurveElement(selected).getElevation(ref elevation))
            {
                vm.SetReferencedAlignmentValues(UnitUtils.ConvertFromInternalUnits(elevation, UnitTypeId.Millimeters), CRevAlignment.reCenter);
            }
            if (!showWindow(vm))
            {
                return false;
            }
            vm.HasPreviousSessionElevations = true;
            // If the user cancels this pick, PickPoint throws, so create is never reached.
            XYZ point = m_uiDocument.Selection.PickPoint(CRevString.localStr(71234, "Pick the place of the distribution box"));
            GenericDistributionBox.create(m_document, vm, point, m_document.ActiveView.GenLevel);
            return true;
        }

        internal static bool showWindow(GenericDistributionBoxVM vm)
        {
            return WindowManager.Instance.ShowWindow(new GenericDistributionBoxWindow(), vm, sm_vmId, true);
        }

        /// <summary>
        /// Generated once for the class and shared by both distribution box commands through
        /// showWindow.
        /// </summary>
        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
