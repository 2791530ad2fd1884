/*
 * Filters a pick in one of two modes. Host mode accepts elements, not types, whose category is in
 * CategoryManager's list. Linked mode accepts only link instances, then checks the element reached
 * through each reference in the link's document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RalreRen
{
    /// <summary>
    /// Lets the user pick elements of the clash check's categories: in the host, or through a link
    /// instance in its linked document.
    /// </summary>
    public class ValidCategoryFilter : ISelectionFilter
    {
        private readonly Document m_document;
        private readonly bool m_linked;
        private readonly HashSet<BuiltInCategory> m_categories = new HashSet<BuiltInCategory>(CategoryManager.GetAllAvailableCategorys());

        public ValidCategoryFilter(Document document, bool linked)
        {
            m_document = document;
            m_linked = linked;
        }

        public bool AllowElement(Element elem)
        {
            // In linked mode host elements never pass; only link instances do.
            return m_linked ? elem is RevitLinkInstance : isValid(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            if (!m_linked)
            {
                return false;
            }
            // This is null when the element is no link instance or its link isn't loaded, which
            // makes isValid false.
            Document linkDoc = (m_document.GetElement(reference.ElementId) as RevitLinkInstance)?.GetLinkDocument();
            return isValid(linkDoc?.GetElement(reference.LinkedElementId));
        }

        private bool isValid(Element elem)
        {
            return elem != null && !(elem is ElementType) && elem.Category != null && m_categories.Contains((BuiltInCategory)elem.Category.Id.Value);
        }
    }
}
