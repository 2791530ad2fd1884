using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// The categories of each discipline of the clearance tree: the clash tree's, with generic
    /// models under Other.
    /// </summary>
    public static class RevitCategory_Clearance
    {
        public static void GetCategorysSetByDiscipline(ClashDiscipline discipline, ref HashSet<BuiltInCategory> categories)
        {
            RevitCategory.GetCategorysSetByDiscipline(discipline == ClashDiscipline.GenericModel ? ClashDiscipline.Other : discipline, ref categories);
        }
    }
}
