// Revit's stand-in: assembly types (Autodesk.Revit.DB.AssemblyType; their instances are the schematics' part)
// and a category's label.
namespace Autodesk.Revit.DB
{
    public partial class AssemblyType : ElementType
    {
        public AssemblyType() { m_category = BuiltInCategory.OST_Assemblies; }
    }

    public static partial class LabelUtils
    {
        /// <summary>The category's name, as the stand-in names categories.</summary>
        public static string GetLabelFor(BuiltInCategory category) => Category.Get(category)?.Name ?? "";
    }
}
