using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using NorroVan.Models.ViewManager;
using NorroVan.Views.ViewManager;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// A tab of the views of one view type: the grid shows them; saving deletes the rows deleted,
    /// makes the new ones (copies of their source view, else views of the tab's own kind) and writes
    /// every row's name and parameters to its view.
    /// </summary>
    public abstract class ViewManagerPlanViewVm : ViewManagerBaseVm
    {
        public abstract ViewType PlanViewType { get; }

        public abstract ViewFamily ViewFamily { get; }

        /// <summary>
        /// Whether the tab's views may be duplicated as dependents.
        /// </summary>
        public abstract bool IsDuplicateDependentEnable { get; }

        public abstract bool CreateViews(object param);

        public abstract bool CreateDependentViews(object param);

        /// <summary>
        /// Makes a new view of the tab's kind for the row.
        /// </summary>
        protected abstract View CreateView(ViewManagerBaseModel model);

        public override void InitDatas(object param)
        {
            DataGridBaseVm = new DataGridBaseVm(Doc, IsDuplicateDependentEnable);
            DataGridBaseVm.InitDatas(PlanViewType, ViewFamily);
        }

        public override bool SaveDatas(object param)
        {
            return SaveModels(DataGridBaseVm.ShowViewModels.ToList());
        }

        /// <summary>
        /// Writes the rows to the document, inside the caller's transaction: deleted views go,
        /// new rows get their views (primaries before their dependents) and all rows their values.
        /// </summary>
        public bool SaveModels(IList<ViewManagerBaseModel> models)
        {
            List<ElementId> deleted = models.Where(m => m.IsDeleted && m.CView != null && m.CView.IsValidObject).Select(m => m.CView.Id).ToList();
            if (deleted.Count > 0)
            {
                Doc.Delete(deleted);
            }
            foreach (ViewManagerBaseModel model in models.Where(m => !m.IsDeleted && m.IsNew && m.CView == null).OrderBy(m => m.Parent == null ? 0 : 1))
            {
                ViewManagerBaseModel source = model.DuplicateOption == ViewDuplicateOption.AsDependent ? model.Parent : model.OldDuplicateItem;
                model.CView = source?.CView != null
                    ? Doc.GetElement(source.CView.Duplicate(model.DuplicateOption)) as View
                    : CreateView(model);
            }
            foreach (ViewManagerBaseModel model in models.Where(m => !m.IsDeleted && m.CView != null && m.CView.IsValidObject))
            {
                if (model.IsNew || model.IsEdited || model.IsExistEdited())
                {
                    if (model.Name?.Data != null && model.CView.Name != model.Name.Data)
                    {
                        model.CView.Name = model.Name.Data;
                    }
                    ViewFamilyType type = model.FloorPlanTypeSelected?.Data;
                    if (type != null && model.CView.GetTypeId() != type.Id)
                    {
                        model.CView.ChangeTypeId(type.Id);
                    }
                    model.UpdateParameterToRevit();
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces a text in the names of the rows shown, the selected ones when there are.
        /// </summary>
        [ToolButtonAttrbute(Name = "Find and Replace", Order = 3)]
        public bool FindAndReplace(object param)
        {
            FindAndReplaceVm vm = new FindAndReplaceVm();
            WinFindAndReplace win = new WinFindAndReplace { Owner = param as Window, DataContext = vm };
            if (win.ShowDialog() == true)
            {
                ReplaceNames(vm.Find, vm.Replace);
            }
            return true;
        }

        /// <summary>
        /// The names that changed; a new name already in use elsewhere is refused by the row.
        /// </summary>
        public int ReplaceNames(string find, string replace)
        {
            if (string.IsNullOrEmpty(find))
            {
                return 0;
            }
            List<ViewManagerBaseModel> rows = DataGridBaseVm.ShowViewModels.Where(m => m.IsVisible && !m.IsDeleted).ToList();
            if (rows.Any(m => m.IsSelected))
            {
                rows = rows.Where(m => m.IsSelected).ToList();
            }
            int count = 0;
            foreach (ViewManagerBaseModel row in rows.Where(m => m.Name.Data != null && m.Name.Data.Contains(find)))
            {
                string name = row.Name.Data.Replace(find, replace ?? "");
                row.Name.Data = name;
                count += row.Name.Data == name ? 1 : 0;
            }
            return count;
        }
    }
}
