using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Electrical.Element;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A panel border arrow: where a diagram or plan is cut at a border, it tells that the
    /// connection goes on from the primary panel to the secondary one. The user chooses the two
    /// panels and picks the place; the arrow is a text note "primary → secondary" in the view.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevDatasetDemand(false)]
    [ARevValidViewType(ViewType.DraftingView, ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan)]
    public class CExtPanelBorderArrow : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            List<SimpleItemVM> panels = new FilteredElementCollector(m_document).OfCategory(BuiltInCategory.OST_ElectricalEquipment).WhereElementIsNotElementType()
                .Where(ElectricalPanel.IsPanel).Select(e => new SimpleItemVM(new ElectricalPanel((FamilyInstance)e).Name, e.Id.Value)).ToList();
            if (panels.Count == 0)
            {
                TaskDialog.Show("BelviLix", "The model has no electrical panel.");
                return false;
            }
            PanelBorderArrowVM vm = new PanelBorderArrowVM(panels, false);
            if (!showWindow(vm) || vm.SelectedPrimaryPanel == null || vm.SelectedSecondaryPanel == null)
            {
                return false;
            }
            XYZ point = m_uiDocument.Selection.PickPoint("Pick the place of the panel border arrow");
            using (Transaction t = new Transaction(m_document, "Panel Border Arrow"))
            {
                t.Start();
                place(m_document.ActiveView, point, vm.SelectedPrimaryPanel.Text1, vm.SelectedSecondaryPanel.Text1);
                t.Commit();
            }
            return true;
        }

        /// <summary>
        /// The arrow's text note at the point, in the document's first text note type. Needs an open
        /// transaction.
        /// </summary>
        internal static TextNote place(View view, XYZ point, string primaryPanel, string secondaryPanel)
        {
            ElementId type = new FilteredElementCollector(view.Document).OfClass(typeof(TextNoteType)).FirstElementId();
            return TextNote.Create(view.Document, view.Id, point, primaryPanel + " \u2192 " + secondaryPanel, type);
        }

        private static bool showWindow(PanelBorderArrowVM vm)
        {
            return WindowManager.Instance.ShowWindow(new PanelBorderArrowWindow(), vm, sm_vmId, true);
        }

        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
