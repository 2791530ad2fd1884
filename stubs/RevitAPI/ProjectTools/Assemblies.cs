// Revit's stand-in: assemblies (Autodesk.Revit.DB.AssemblyType, AssemblyInstance). An assembly instance keeps
// its members' ids (props "members") and the category it is named after (props "namingCategory").
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class AssemblyType : ElementType
    {
        public AssemblyType() { m_category = BuiltInCategory.OST_Assemblies; }
    }

    public partial class AssemblyInstance : Element
    {
        public AssemblyInstance() { m_category = BuiltInCategory.OST_Assemblies; }

        public ElementId NamingCategoryId
            => m_props.TryGetValue("namingCategory", out object c) ? new ElementId((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)c)) : ElementId.InvalidElementId;

        public ICollection<ElementId> GetMemberIds()
            => m_props.TryGetValue("members", out object m) ? ((List<object>)m).Select(id => new ElementId(Convert.ToInt64(id))).Where(id => Document.GetElement(id) != null).ToList() : new List<ElementId>();
    }
}

namespace Autodesk.Revit.DB
{
    public static partial class LabelUtils
    {
        /// <summary>The category's name, as the stand-in names categories.</summary>
        public static string GetLabelFor(BuiltInCategory category) => Category.Get(category)?.Name ?? "";
    }
}
