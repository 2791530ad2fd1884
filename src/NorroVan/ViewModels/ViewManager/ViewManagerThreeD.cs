/*
 * 3D-view tab of the view manager: a dialog collects view types, scope boxes and an optional name
 * suffix, and every pairing of a checked type with a checked scope box becomes one new grid row.
 * Rows take template, discipline and phase from the StaticData lists loaded by
 * ViewManagerVm.InitData. CreateView builds an isometric 3D view of a row's type and switches its
 * crop box off.
 */
using Autodesk.Revit.DB;
using NorroVan.Models;
using NorroVan.Models.ViewManager;
using NorroVan.Views.ViewManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NorroVan.ViewModels.ViewManager
{
    [ViewManagerAtrribute("3D Views", "FloorPlansStyle")]
    public class ViewManagerThreeD : ViewManagerPlanViewVm
    {
        public override ViewType PlanViewType => ViewType.ThreeD;
        public override ViewFamily ViewFamily { get => ViewFamily.ThreeDimensional; }
        public override bool IsDuplicateDependentEnable => false;
        [ToolButtonAttrbute(Name = "Create 3D Views", Order = 1)]
        public override bool CreateViews(object param)
        {
            try
            {
                var createVM = new Create3DViewVm();
                // Same duplicate-name test as the drafting tab: true when a visible row already
                // has the name.
                createVM.RepeatNamePredicate = (name) => { return DataGridBaseVm.ShowViewModels.Any(t => t.IsVisible && t.Name.Data == name); };
                var win = new WinCreateViews();
                win.Owner = (Window)param;
                win.DataContext = createVM;
                if (win.ShowDialog() == true)
                {
                    var newDatas = new List<ViewManagerBaseModel>();
                    foreach (var data in createVM.ViewFamilyTypes)
                    {
                        if (data.IsSelected)
                        {
                            // Rows are the cross product of checked types and checked scope boxes;
                            // for example 2 types and 3 boxes give 6 rows, and no checked box
                            // gives none.
                            foreach (var scopeBox in createVM.ScopeBoxs)
                            {
                                var id = data.Data.DefaultTemplateId;
                                if (scopeBox.IsSelected)
                                {
                                    var name = data.Data.Name ?? "";
                                    if (!string.IsNullOrEmpty(createVM.AdditionalName)) name += " - " + createVM.AdditionalName;
                                    // The leading "None" scope box has null Data and adds no
                                    // suffix; type "3D", suffix "Coord" and box "Zone A" give "3D
                                    // - Coord - Zone A".
                                    if (scopeBox.Data != null) name += " - " + scopeBox.Data.Name;
                                    var newData = new ViewManagerBaseModel()
                                    {
                                        Name = new SimpleItemData<string>(name),
                                        IsNew = true,
                                        FloorPlanTypeSelected = data,
                                        ScopeBoxSelected = scopeBox,
                                        Dependency = NorroVanRes.ViewManagerDuplicateIndependentKey,
                                        DuplicateOption = ViewDuplicateOption.Duplicate,
                                        ViewTemplateSelected = new SimpleItemData<View>(null),
                                    };
                                    // The initializer just set a template with null Data, so this
                                    // branch runs and discipline becomes Coordination, or null if
                                    // that entry is missing.
                                    if (newData.ViewTemplateSelected.Data == null) {
                                        newData.Discipline = StaticData.Discipline.FirstOrDefault(t => t.Data == (int)ViewDiscipline.Coordination);
                                    }
                                    newData.PhaseSelected = StaticData.Phases.LastOrDefault();
                                    // An invalid default template picks the "None" entry; an
                                    // unknown template id leaves the null-template item.
                                    if (id == ElementId.InvalidElementId)
                                    {
                                        newData.ViewTemplateSelected = StaticData.ViewTemplates.FirstOrDefault(t => t.Data == null);
                                    }
                                    else
                                    {
                                        var template = StaticData.ViewTemplates.FirstOrDefault(d => d.Data?.Id == id);
                                        if (template != null)
                                        {
                                            newData.ViewTemplateSelected = template;
                                        }
                                    }
                                    newDatas.Add(newData);
                                }
                            }
                        }
                    }
                    DataGridBaseVm.AddCreateDatas(newDatas);
                }
            }
            catch (Exception)
            {

            }
            // Returns true even when the dialog is cancelled or an exception was caught.
            return true;
        }
        [ToolButtonAttrbute(Name = "Create Dependent Views", IsEnabled = false, Order = 2)]
        public override bool CreateDependentViews(object param) => false;

        protected override View CreateView(ViewManagerBaseModel model)
        {
            var view = View3D.CreateIsometric(Doc, model.FloorPlanTypeSelected.Data.Id);
            if (view != null) {
                // Turns the crop off and hides its boundary so the new isometric view is
                // uncropped; skipped if creation returned null.
                view.CropBoxActive = false;
                view.CropBoxVisible = false;
            }
            return view;
        }
    }
}
