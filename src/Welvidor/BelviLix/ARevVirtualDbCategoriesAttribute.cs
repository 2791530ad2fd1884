using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The Revit categories whose elements are loaded into the virtual database for a command,
    /// named one by one or as a group number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevVirtualDbCategoriesAttribute : Attribute
    {
        public ARevVirtualDbCategoriesAttribute(params BuiltInCategory[] categories)
        {
            this.categories = categories;
        }

        public ARevVirtualDbCategoriesAttribute(int categoryGroup)
        {
            this.categories = new BuiltInCategory[0];
            this.categoryGroup = categoryGroup;
        }

        public BuiltInCategory[] categories { get; }

        public int categoryGroup { get; }
    }
}
