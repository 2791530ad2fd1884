using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// The categories that the clearance analysis reads as obstacles: the clash check's, without
    /// doors and windows, which stand in walls.
    /// </summary>
    public static class CategoryManager_Clearance
    {
        public static List<BuiltInCategory> GetAllAvailableCategorys()
        {
            return CategoryManager.GetAllAvailableCategorys().Where(c => c != BuiltInCategory.OST_Doors && c != BuiltInCategory.OST_Windows).ToList();
        }
    }
}
