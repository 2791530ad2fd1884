using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    using Family = Autodesk.Revit.DB.Family;

    /// <summary>
    /// Helpers on families.
    /// </summary>
    public static class FamilyExtension
    {
        /// <summary>
        /// Whether the family still has a type.
        /// </summary>
        public static bool HasSymbols(this Family family)
        {
            return family.GetFamilySymbolIds().Count > 0;
        }

        /// <summary>
        /// The family's types.
        /// </summary>
        public static List<FamilySymbol> Symbols(this Family family)
        {
            return family.GetFamilySymbolIds().Select(id => family.Document.GetElement(id)).OfType<FamilySymbol>().ToList();
        }

        /// <summary>
        /// The family's first type, or null.
        /// </summary>
        public static FamilySymbol LookupSymbol(this Family family)
        {
            return family.Symbols().OrderBy(symbol => symbol.Id.Value).FirstOrDefault();
        }
    }
}
