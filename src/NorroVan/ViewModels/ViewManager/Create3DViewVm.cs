/*
 * Lists the scope boxes with only the null entry ticked, and names one 3D view for each ticked
 * view type and ticked scope box.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NorroVan.Models;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// Makes 3D views: one a chosen type and chosen scope box ("None" first, chosen).
    /// </summary>
    public class Create3DViewVm : CreateViewsVm
    {
        public Create3DViewVm() : base(ViewFamily.ThreeDimensional)
        {
            ScopeBoxs = StaticData.ScopeBoxs.ToList();
            ScopeBoxs.ForEach(t => t.IsSelected = t.Data == null);
        }

        public List<SimpleItemData<Element>> ScopeBoxs { get; }

        public override List<string> NewNames()
        {
            // Two types and two boxes give four names; the null box adds no suffix.
            return ViewFamilyTypes.Where(t => t.IsSelected)
                .SelectMany(t => ScopeBoxs.Where(b => b.IsSelected).Select(b => b.Data == null ? TypeName(t) : TypeName(t) + " - " + b.Data.Name))
                .ToList();
        }
    }
}
