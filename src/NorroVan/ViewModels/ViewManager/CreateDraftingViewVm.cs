/*
 * Names one drafting view for each ticked drafting view type: the type's name, followed by " - "
 * and the additional name when one is given.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// Makes drafting views: one a chosen type.
    /// </summary>
    public class CreateDraftingViewVm : CreateViewsVm
    {
        public CreateDraftingViewVm() : base(ViewFamily.Drafting)
        {
        }

        public override List<string> NewNames()
        {
            return ViewFamilyTypes.Where(t => t.IsSelected).Select(TypeName).ToList();
        }
    }
}
