using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Finds elements of a document by name and category.
    /// </summary>
    public static class ElementIter
    {
        /// <summary>
        /// The type of the named family, or null.
        /// </summary>
        public static FamilySymbol FamilySymbol(Document document, string familyName, string typeName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.Family != null && s.Family.Name == familyName && s.Name == typeName);
        }

        /// <summary>
        /// The named family, or null.
        /// </summary>
        public static Family Family(Document document, string familyName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == familyName);
        }
    }
}
