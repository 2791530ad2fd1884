using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Finds BelviLix's products among a document's elements.
    /// </summary>
    public static class CRevElementIter
    {
        /// <summary>
        /// The family instances of the category whose product part class, on the instance or its
        /// type, is the one given.
        /// </summary>
        public static IEnumerable<FamilyInstance> familyInstances(Document document, BuiltInCategory category, int partClassId)
        {
            return new FilteredElementCollector(document).OfCategory(category).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(i => new CRevDetailedElement(i).PartTypeQpd == partClassId);
        }
    }
}
