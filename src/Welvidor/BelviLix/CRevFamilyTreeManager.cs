/*
 * Gathers the type ids of all family instances once, when built, so HasInstance is a set lookup;
 * Families passes the category query to ElementIter.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The families of a project by category, and which of their types are placed.
    /// </summary>
    public class CRevFamilyTreeManager
    {
        public CRevFamilyTreeManager(Document document)
        {
            // The set is a snapshot: instances placed or deleted after construction are not seen
            // until a new manager is made.
            m_placedTypes = new HashSet<long>(new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Select(e => e.GetTypeId().Value));
        }

        public List<Family> Families(Document document, BuiltInCategory category)
        {
            return ElementIter.Families(document, category);
        }

        public bool HasInstance(FamilySymbol symbol)
        {
            return m_placedTypes.Contains(symbol.Id.Value);
        }

        private readonly HashSet<long> m_placedTypes;
    }
}
