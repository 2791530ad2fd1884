using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Allows an element that every one of its rules allows.
    /// </summary>
    public class CRevSelectionFilter : ISelectionFilter
    {
        public void addRule(ICRevSelectionRule rule)
        {
            m_rules.Add(rule);
        }

        /// <summary>
        /// Whether direct shapes may pass; without it none does.
        /// </summary>
        public bool allowDirectShapes { get; set; }

        public bool AllowElement(Element elem)
        {
            return (allowDirectShapes || !(elem is DirectShape)) && m_rules.All(r => r.allow(elem));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }

        private readonly List<ICRevSelectionRule> m_rules = new List<ICRevSelectionRule>();
    }
}
