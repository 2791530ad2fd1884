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

        /// <summary>
        /// Whether this user may change the element: the document is not read-only and, in a
        /// workshared project, no other user owns the element.
        /// </summary>
        public static bool PermissionToEditElement(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.ElementId id)
        {
            if (document.IsReadOnly)
            {
                return false;
            }
            return !document.IsWorkshared || Autodesk.Revit.DB.WorksharingUtils.GetCheckoutStatus(document, id) != Autodesk.Revit.DB.CheckoutStatus.OwnedByOtherUser;
        }

        /// <summary>
        /// The id's 64-bit value.
        /// </summary>
        public static long GetValue(this Autodesk.Revit.DB.ElementId id)
        {
            return id.Value;
        }
    }
}
