/*
 * Maps each clash discipline to a fixed array of built-in categories and answers lookups both
 * ways: discipline to category set, and category to the disciplines that list it. Mechanical
 * equipment sits in two arrays, so one category can map to several disciplines.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// The categories of each discipline of the clash tree. Mechanical equipment is both
    /// ventilation and piping.
    /// </summary>
    public static class RevitCategory
    {
        /// <summary>
        /// GenericModel and Other share the same single category; the reverse lookup skips Other so
        /// that generic models resolve to one discipline.
        /// </summary>
        private static readonly Dictionary<ClashDiscipline, BuiltInCategory[]> sm_categories = new Dictionary<ClashDiscipline, BuiltInCategory[]>
        {
            { ClashDiscipline.Architectural, new[] { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Roofs, BuiltInCategory.OST_Ceilings,
                BuiltInCategory.OST_Doors, BuiltInCategory.OST_Windows, BuiltInCategory.OST_Stairs, BuiltInCategory.OST_Casework, BuiltInCategory.OST_Furniture,
                BuiltInCategory.OST_CurtainWallPanels } },
            { ClashDiscipline.Structural, new[] { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFoundation } },
            { ClashDiscipline.Ventilation, new[] { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory,
                BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_FlexDuctCurves, BuiltInCategory.OST_DuctInsulations, BuiltInCategory.OST_MechanicalEquipment } },
            { ClashDiscipline.Piping, new[] { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory,
                BuiltInCategory.OST_FlexPipeCurves, BuiltInCategory.OST_PipeInsulations, BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_Sprinklers,
                BuiltInCategory.OST_MechanicalEquipment } },
            { ClashDiscipline.Electrical, new[] { BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_Conduit,
                BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_LightingFixtures } },
            { ClashDiscipline.GenericModel, new[] { BuiltInCategory.OST_GenericModel } },
            { ClashDiscipline.Other, new[] { BuiltInCategory.OST_GenericModel } },
        };

        /// <summary>
        /// The ref argument is replaced with a new set, not filled, so any set passed in is
        /// discarded; a discipline with no entry makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static void GetCategorysSetByDiscipline(ClashDiscipline discipline, ref HashSet<BuiltInCategory> categories)
        {
            categories = new HashSet<BuiltInCategory>(sm_categories[discipline]);
        }

        /// <summary>
        /// The disciplines of the category, GenericModel rather than Other for generic models.
        /// </summary>
        public static List<ClashDiscipline> GetDisciplineListByCategory(BuiltInCategory category)
        {
            List<ClashDiscipline> disciplines = new List<ClashDiscipline>();
            // Follows dictionary enumeration order, which is not a documented guarantee, so
            // callers should not rely on the order of the result.
            foreach (KeyValuePair<ClashDiscipline, BuiltInCategory[]> item in sm_categories)
            {
                // For example, OST_MechanicalEquipment yields Ventilation and Piping,
                // OST_GenericModel yields only GenericModel, and a category found in no array
                // gives an empty list.
                if (item.Key != ClashDiscipline.Other && System.Array.IndexOf(item.Value, category) >= 0)
                {
                    disciplines.Add(item.Key);
                }
            }
            return disciplines;
        }
    }
}
