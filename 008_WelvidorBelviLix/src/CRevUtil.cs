using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Helpers of the add-product commands.
    /// </summary>
    public static class CRevUtil
    {
        /// <summary>
        /// Whether elements of the category show in the active view; allVisible tells the same.
        /// </summary>
        public static bool checkVisibility(Document document, BuiltInCategory category, ref bool allVisible)
        {
            Category revitCategory = Category.GetCategory(document, category);
            allVisible = revitCategory == null || document.ActiveView == null || revitCategory.get_Visible(document.ActiveView);
            return allVisible;
        }
    }
}
