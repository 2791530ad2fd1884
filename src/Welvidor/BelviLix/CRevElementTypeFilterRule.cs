using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Allows the elements of a class, or of a class derived from it.
    /// </summary>
    public class CRevElementTypeFilterRule : ICRevSelectionRule
    {
        public CRevElementTypeFilterRule(Type type)
        {
            m_type = type;
        }

        public bool allow(Element element)
        {
            return m_type.IsInstanceOfType(element);
        }

        private readonly Type m_type;
    }
}
