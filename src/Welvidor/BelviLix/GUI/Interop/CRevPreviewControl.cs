using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.GUI.Interop
{
    /// <summary>
    /// The 3D view that shows a tool's changes while its window is open: one of the project's 3D
    /// views, or a temporary one that is deleted when the preview ends. Its section box is kept
    /// around the tool's elements, grown by the tolerance (mm).
    /// </summary>
    public class CRevPreviewControl
    {
        public event EventHandler delayedPreviewLoaded;

        public CRevPreviewControl(Document doc, System.Windows.Window owner, CRevPreviewVM previewVm, bool allowTemporaryView)
        {
            m_doc = doc;
            m_vm = previewVm;
            m_allowTemporary = allowTemporaryView;
        }

        public List<Element> sectionBoxElements { get; } = new List<Element>();

        public double toleranceOffset { get; set; }

        /// <summary>
        /// The model categories a temporary view shows; null shows all.
        /// </summary>
        public List<BuiltInCategory> previewCategories { get; set; }

        public void createTemporary3DView()
        {
            m_temporary = m_allowTemporary;
        }

        /// <summary>
        /// The views the user may choose, the temporary view first.
        /// </summary>
        public void createViewList(List<View> views)
        {
            List<SimpleItemVM> items = views.Select(v => new SimpleItemVM(v.Name, v.Id.Value)).ToList();
            if (m_temporary)
            {
                items.Insert(0, new SimpleItemVM(CRevString.localStr(69218, "<Temporary 3D view>"), -1));
            }
            m_vm.Views = items;
            m_vm.SelectedView = items.FirstOrDefault();
        }

        /// <summary>
        /// Makes the chosen view ready, in a transaction of its own.
        /// </summary>
        public void initViewForConnectionTool()
        {
            using (Transaction t = new Transaction(m_doc, "Preview"))
            {
                t.Start();
                m_view = previewView();
                updateSectionBox();
                t.Commit();
            }
            delayedPreviewLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void updateSectionBox()
        {
            List<BoundingBoxXYZ> boxes = sectionBoxElements.Where(e => e.IsValidObject).Select(e => e.get_BoundingBox(null)).Where(b => b != null).ToList();
            if (m_view == null || boxes.Count == 0)
            {
                return;
            }
            double margin = UnitUtils.ConvertToInternalUnits(toleranceOffset, UnitTypeId.Millimeters);
            m_view.SetSectionBox(new BoundingBoxXYZ
            {
                Min = new XYZ(boxes.Min(b => b.Min.X) - margin, boxes.Min(b => b.Min.Y) - margin, boxes.Min(b => b.Min.Z) - margin),
                Max = new XYZ(boxes.Max(b => b.Max.X) + margin, boxes.Max(b => b.Max.Y) + margin, boxes.Max(b => b.Max.Z) + margin)
            });
        }

        /// <summary>
        /// Keeps the view's section box as the user left it.
        /// </summary>
        public void saveViewSettings()
        {
            m_savedBox = m_view != null && m_view.IsValidObject ? m_view.GetSectionBox() : null;
        }

        /// <summary>
        /// Gives the view back the section box kept last.
        /// </summary>
        public void ZoomLastSettings()
        {
            if (m_savedBox != null && m_view != null && m_view.IsValidObject && m_doc.IsModifiable)
            {
                m_view.SetSectionBox(m_savedBox);
            }
        }

        /// <summary>
        /// The view is made again after a roll back.
        /// </summary>
        public void rollBackPreview()
        {
            m_view = null;
        }

        /// <summary>
        /// Deletes the temporary view; called in the tool's open transaction.
        /// </summary>
        public void finishPreview()
        {
            if (m_view != null && m_view.IsValidObject && m_vm.SelectedView?.Id == -1)
            {
                m_doc.Delete(m_view.Id);
            }
            m_view = null;
        }

        private View3D previewView()
        {
            if (m_vm.SelectedView == null || m_vm.SelectedView.Id != -1)
            {
                return m_doc.GetElement(new ElementId(m_vm.SelectedView?.Id ?? -1)) as View3D;
            }
            ViewFamilyType type = new FilteredElementCollector(m_doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional);
            View3D view = type == null ? null : View3D.CreateIsometric(m_doc, type.Id);
            foreach (Category category in view == null || previewCategories == null ? new Category[0] : m_doc.Settings.Categories.Cast<Category>())
            {
                if (category.CategoryType == CategoryType.Model && !previewCategories.Contains(category.BuiltInCategory) && view.CanCategoryBeHidden(category.Id))
                {
                    view.SetCategoryHidden(category.Id, true);
                }
            }
            return view;
        }

        private readonly Document m_doc;

        private readonly CRevPreviewVM m_vm;

        private readonly bool m_allowTemporary;

        private bool m_temporary;

        private View3D m_view;

        private BoundingBoxXYZ m_savedBox;
    }
}
