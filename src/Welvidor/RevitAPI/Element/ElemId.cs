using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Element id helpers that read and make ids as 64-bit values.
    /// </summary>
    public static class ElemId
    {
        public static long GetValue(this ElementId id)
        {
            return id.Value;
        }

        /// <summary>
        /// The value of a category id, to compare with a BuiltInCategory's value.
        /// </summary>
        public static long GetCategoryValue(this ElementId categoryId)
        {
            return categoryId.Value;
        }

        /// <summary>
        /// The id's value as text.
        /// </summary>
        public static string ValueToStr(ElementId id)
        {
            return id.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The id's value; an invalid id's value (-1) when there is no id.
        /// </summary>
        public static long GetValueOrInvalid(ElementId id)
        {
            return (id ?? ElementId.InvalidElementId).Value;
        }

        /// <summary>
        /// The id of the given value.
        /// </summary>
        public static ElementId Create(long value)
        {
            return new ElementId(value);
        }
    }
}
