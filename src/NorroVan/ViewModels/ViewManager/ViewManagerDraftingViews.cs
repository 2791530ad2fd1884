/*
 * Drafting-view tab of the view manager: a dialog collects which drafting view types to use and an
 * optional name suffix, and each checked type becomes one new, unsaved row in the tab's grid. Each
 * row takes its template, discipline and phase from the shared StaticData lists that
 * ViewManagerVm.InitData fills, so those lists must be loaded before this tab creates rows.
 * CreateView turns a row into a Revit drafting view of the row's selected type.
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
    [ViewManagerAtrribute("Drafting Views", "FloorPlansStyle")]
    public class ViewManagerDraftingViews : ViewManagerPlanViewVm
    {
        public override ViewType PlanViewType => ViewType.DraftingView;
        public override ViewFamily ViewFamily { get => ViewFamily.Drafting; }
        public override bool IsDuplicateDependentEnable => false;
        [ToolButtonAttrbute(Name = "Create Drafting Views", Order = 1)]
        public override bool CreateViews(object param)
        {
            try
            {
                var createVM = new CreateDraftingViewVm();
                // Lets the dialog reject a name that a visible grid row already uses; hidden rows
                // are not counted.
                createVM.RepeatNamePredicate = (name) => { return DataGridBaseVm.ShowViewModels.Any(t => t.IsVisible && t.Name.Data == name); };
                var win = new WinCreateViews();
                // The command parameter must be the owning Window, or the cast throws and the
                // catch below ends the command.
                win.Owner = (Window)param;
                win.DataContext = createVM;
                if (win.ShowDialog() == true)
                {
                    var newDatas = new List<ViewManagerBaseModel>();
                    foreach (var data in createVM.ViewFamilyTypes)
                    {
                        if (data.IsSelected)
                        {
                            var id = data.Data.DefaultTemplateId;
                            var name = data.Data.Name ?? "";
                            // Example: type "Drafting 1" with suffix "Details" gives "Drafting 1 -
                            // Details"; an empty suffix leaves the type name alone.
                            if (!string.IsNullOrEmpty(createVM.AdditionalName)) name += " - " + createVM.AdditionalName;
                            var newData = new ViewManagerBaseModel()
                            {
                                Name = new SimpleItemData<string>(name),
                                IsNew = true,
                                FloorPlanTypeSelected = data,
                                ViewScale = new SimpleItemData<int>(1),
                                Dependency = NorroVanRes.ViewManagerDuplicateIndependentKey,
                                DuplicateOption = ViewDuplicateOption.Duplicate,
                                ViewTemplateSelected = new SimpleItemData<View>(null),
                            };
                            // Null if StaticData.Discipline has no Coordination entry. InitData
                            // sorts phases by sequence number, so LastOrDefault picks the last
                            // phase in sequence.
                            newData.Discipline = StaticData.Discipline.FirstOrDefault(t => t.Data == (int)ViewDiscipline.Coordination);
                            newData.PhaseSelected = StaticData.Phases.LastOrDefault();
                            // A type with no default template selects the leading "None" entry; a
                            // template id not found in the list keeps the null-template item set
                            // in the initializer.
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
                    DataGridBaseVm.AddCreateDatas(newDatas);
                }
            }
            catch (Exception)
            {
            }
            // Returns true whether the dialog was confirmed, cancelled or threw.
            return true;
        }
        [ToolButtonAttrbute(Name = "Create Dependent Views", IsEnabled = false, Order = 2)]
        public override bool CreateDependentViews(object param)
        {
            return false;
        }

        protected override View CreateView(ViewManagerBaseModel model)
        {
            return ViewDrafting.Create(Doc, model.FloorPlanTypeSelected.Data.Id);
        }
    }
}
