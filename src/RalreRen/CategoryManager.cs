/*
 * Gathers the categories of every ClashDiscipline into one list for the clash check, in no set
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// The categories that the clash check reads: those of every discipline.
    /// </summary>
    public static class CategoryManager
    {
        public static List<BuiltInCategory> GetAllAvailableCategorys()
        {
            // A hash set, so a category that belongs to several disciplines is kept once.
            HashSet<BuiltInCategory> all = new HashSet<BuiltInCategory>();
            foreach (ClashDiscipline discipline in System.Enum.GetValues(typeof(ClashDiscipline)).Cast<ClashDiscipline>())
            {
                HashSet<BuiltInCategory> categories = null;
                // The set comes back through the ref argument, and the local starts null for each
                // discipline.
                RevitCategory.GetCategorysSetByDiscipline(discipline, ref categories);
                all.UnionWith(categories);
            }
            return all.ToList();
        }
    }
}
