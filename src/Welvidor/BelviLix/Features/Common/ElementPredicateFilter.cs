/*
 * Adapts a test on elements to Revit's selection filter, so that a pick offers only the elements
 * the test accepts.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// Lets the user pick only the elements that pass a test.
    /// </summary>
    public class ElementPredicateFilter : ISelectionFilter
    {
        public ElementPredicateFilter(Func<Autodesk.Revit.DB.Element, bool> test)
        {
            m_test = test;
        }

        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            return m_test(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference is refused, so the filter admits elements only by the test in
            // AllowElement.
            return false;
        }

        private readonly Func<Autodesk.Revit.DB.Element, bool> m_test;
    }
}
