using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace BelviLixPluginsSHInteraction
{
    /// <summary>
    /// Lets the user pick supports and hangers, only those of the given unique ids when there are.
    /// </summary>
    public class SHFilter : ISelectionFilter
    {
        private readonly List<string> m_ids;

        public SHFilter(Document document) : this(document, null)
        {
        }

        public SHFilter(Document document, List<string> ids)
        {
            m_ids = ids;
        }

        public bool AllowElement(Element elem)
        {
            return SHSearchUtil.IsSHInstance(elem) && (m_ids == null || m_ids.Contains(elem.UniqueId));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
