using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// Lets the user pick placed rooms and spaces of linked models through their link instance;
    /// filled regions belong to views and are not picked in links.
    /// </summary>
    public class LinkedClearanceElementsFilter : ClearanceElementsFilter
    {
        public LinkedClearanceElementsFilter(Document document, bool rooms, bool spaces, bool regions) : base(document, rooms, spaces, false)
        {
        }

        public override bool AllowElement(Element elem)
        {
            return elem is RevitLinkInstance;
        }

        public override bool AllowReference(Reference reference, XYZ position)
        {
            Document linkDoc = (m_document.GetElement(reference.ElementId) as RevitLinkInstance)?.GetLinkDocument();
            return isRegion(linkDoc?.GetElement(reference.LinkedElementId));
        }
    }
}
