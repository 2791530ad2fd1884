using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Element id helpers that read and make ids as 64-bit values.
    /// </summary>
    public static class ElemId
    {
        public static long GetValue(ElementId id)
        {
            return id.Value;
        }

        /// <summary>
        /// The value of a category id, to compare with a BuiltInCategory's value.
        /// </summary>
        public static long GetCategoryValue(ElementId categoryId)
        {
            return categoryId.Value;
        }
    }
}
