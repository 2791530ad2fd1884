// Revit's stand-in: worksharing's checkout status. The stand-in's documents are not workshared, so no
// element is owned by another user.
namespace Autodesk.Revit.DB
{
    public enum CheckoutStatus { OwnedByCurrentUser, OwnedByOtherUser, NotOwned }

    public static partial class WorksharingUtils
    {
        public static CheckoutStatus GetCheckoutStatus(Document document, ElementId elementId)
            => document.IsWorkshared ? CheckoutStatus.NotOwned : CheckoutStatus.OwnedByCurrentUser;
    }
}
