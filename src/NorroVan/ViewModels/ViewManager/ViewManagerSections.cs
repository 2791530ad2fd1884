/*
 * Section tab of the view manager, with both creation buttons disabled and returning false.
 */
using Autodesk.Revit.DB;
using NorroVan.Models.ViewManager;

namespace NorroVan.ViewModels.ViewManager
{
    [ViewManagerAtrribute("Sections", "FloorPlansStyle")]
    public class ViewManagerSections : ViewManagerPlanViewVm
    {
        public override ViewType PlanViewType => ViewType.Section;
        public override ViewFamily ViewFamily { get => ViewFamily.Section; }
        /// <summary>
        /// Unlike the drafting and 3D tabs, this tab allows duplicating as dependent.
        /// </summary>
        public override bool IsDuplicateDependentEnable => true;
        [ToolButtonAttrbute(Name = "Create Sections", IsEnabled = false, Order = 1)]
        public override bool CreateViews(object param) => false;
        [ToolButtonAttrbute(Name = "Create Dependent Views", IsEnabled = false, Order = 2)]
        public override bool CreateDependentViews(object param) => false;

        protected override View CreateView(ViewManagerBaseModel model)
        {
            // The section box is a newly constructed BoundingBoxXYZ with its default extents, not
            // one taken from the model.
            return ViewSection.CreateSection(Doc, model.FloorPlanTypeSelected.Data.Id, new BoundingBoxXYZ());
        }

    }
}
