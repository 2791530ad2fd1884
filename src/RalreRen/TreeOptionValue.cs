using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// Reads an element's values for the filter trees: its category (by number), its family and
    /// its system type.
    /// </summary>
    public static class TreeOptionValue
    {
        public const string UnknownValue = "Unknown";
        public const string UnknownDisplayName = "<Unknown>";

        public static bool GetCategoryId(Element element, ref Category category)
        {
            category = element?.Category;
            return category != null;
        }

        public static bool GetCategoryOptionValue(Element element, ref OptionValue value)
        {
            Category category = null;
            if (!GetCategoryId(element, ref category))
            {
                return false;
            }
            value = new OptionValue { m_value = category.Id.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
            return true;
        }

        /// <summary>
        /// The family of a type, or of an instance's type; a direct shape, which has none, counts as
        /// RevitClashManager.m_familyNameForDirectShape when directShapeAsFamily is set.
        /// </summary>
        public static bool GetFamilyOptionValue(Element element, ref OptionValue value, bool directShapeAsFamily)
        {
            if (element is DirectShape)
            {
                if (!directShapeAsFamily)
                {
                    return false;
                }
                value = new OptionValue { m_value = RevitClashManager.m_familyNameForDirectShape };
                return true;
            }
            ElementType type = element as ElementType ?? element?.Document?.GetElement(element.GetTypeId()) as ElementType;
            if (type == null)
            {
                return false;
            }
            value = new OptionValue { m_value = type is FamilySymbol symbol ? symbol.FamilyName : type.FamilyName };
            return true;
        }

        /// <summary>
        /// The name of a system type, or of the system type of a duct or pipe element.
        /// </summary>
        public static bool GetSystemOptionValue(Element element, ref OptionValue value)
        {
            Element systemType = element as MEPSystemType;
            if (systemType == null && element != null)
            {
                Parameter p = element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM) ?? element.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                systemType = p == null ? null : element.Document.GetElement(p.AsElementId());
            }
            if (systemType == null)
            {
                return false;
            }
            value = new OptionValue { m_value = systemType.Name };
            return true;
        }
    }
}
