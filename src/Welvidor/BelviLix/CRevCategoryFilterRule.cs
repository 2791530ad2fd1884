using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Allows the elements of the categories added as its conditions.
    /// </summary>
    public class CRevCategoryFilterRule : ICRevSelectionRule
    {
        public void addCondition(BuiltInCategory category)
        {
            m_categories.Add((long)category);
        }

        public bool allow(Element element)
        {
            return element.Category != null && m_categories.Contains(element.Category.Id.Value);
        }

        private readonly HashSet<long> m_categories = new HashSet<long>();
    }
}
