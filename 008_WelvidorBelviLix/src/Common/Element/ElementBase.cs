namespace Welvidor.BelviLix.Common.Element
{
    /// <summary>
    /// Helpers on any element.
    /// </summary>
    public static class ElementBase
    {
        /// <summary>
        /// The element's category id as a 64-bit value, or -1 when it has no category.
        /// </summary>
        public static long CategoryOf64(Autodesk.Revit.DB.Element element)
        {
            return element.Category == null ? -1 : element.Category.Id.Value;
        }
    }
}
