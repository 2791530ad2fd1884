using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A category of the products whose IFC types are set.
    /// </summary>
    internal class CRevIfcTypeProjectCategoryItem : CRevProjectCategoryItem
    {
        /// <summary>
        /// The category of the id, named as Revit names it.
        /// </summary>
        public CRevIfcTypeProjectCategoryItem(long id)
            : base(id, LabelUtils.GetLabelFor((BuiltInCategory)id))
        {
        }

        public CRevIfcTypeProjectCategoryItem(long id, String name)
            : base(id, name)
        {
        }
    }
}
