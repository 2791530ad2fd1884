using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CQpd;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A Revit category of a document, and BelviLix's grouping of Revit's categories: the
    /// disciplines a category belongs to, each a bit of a discipline mask, and the categories a
    /// product part class may be placed in.
    /// </summary>
    public class CRevCategory
    {
        public CRevCategory(BuiltInCategory category, Document document)
        {
            m_category = Category.GetCategory(document, category);
        }

        /// <summary>
        /// The category's name; null when the document has no such category.
        /// </summary>
        public string name()
        {
            return m_category?.Name;
        }

        private readonly Category m_category;

        /// <summary>
        /// The disciplines by their bit: ventilation, piping, electrical and the other categories.
        /// </summary>
        public static readonly Dictionary<long, string> disciplines = new Dictionary<long, string>
        {
            [1] = "Ventilation", [2] = "Piping", [4] = "Electrical", [8] = "Other"
        };

        /// <summary>
        /// The bits of the disciplines the category belongs to; mechanical equipment belongs to
        /// ventilation, piping and electrical, a category of none of them to Other.
        /// </summary>
        public static long disciplineMaskByCategory(BuiltInCategory category)
        {
            long mask = 0;
            for (int i = 0; i < sm_disciplineCategories.Length; i++)
            {
                if (sm_disciplineCategories[i].Contains(category) || category == BuiltInCategory.OST_MechanicalEquipment)
                {
                    mask |= 1L << i;
                }
            }
            return mask == 0 ? 8 : mask;
        }

        public static bool belongsToDiscipline(int disciplineMask, BuiltInCategory category)
        {
            return (disciplineMaskByCategory(category) & disciplineMask) != 0;
        }

        /// <summary>
        /// The categories products of the part class may be placed in. BelviLix's product data,
        /// which names them, is not part of the add-in, so no part class has a category here.
        /// </summary>
        public static List<BuiltInCategory> allowedCategoriesByPartClass(partClassId partClass)
        {
            return new List<BuiltInCategory>();
        }

        private static readonly BuiltInCategory[][] sm_disciplineCategories =
        {
            new[] { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_DuctAccessory,
                BuiltInCategory.OST_FlexDuctCurves, BuiltInCategory.OST_DuctInsulations, BuiltInCategory.OST_DuctLinings, BuiltInCategory.OST_PlaceHolderDucts },
            new[] { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_FlexPipeCurves,
                BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_PipeInsulations, BuiltInCategory.OST_PlaceHolderPipes, BuiltInCategory.OST_PlumbingFixtures },
            new[] { BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting,
                BuiltInCategory.OST_LightingDevices, BuiltInCategory.OST_FireAlarmDevices, BuiltInCategory.OST_DataDevices, BuiltInCategory.OST_CommunicationDevices,
                BuiltInCategory.OST_SecurityDevices, BuiltInCategory.OST_NurseCallDevices, BuiltInCategory.OST_TelephoneDevices, BuiltInCategory.OST_Wire,
                BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_ElectricalEquipment }
        };
    }
}
