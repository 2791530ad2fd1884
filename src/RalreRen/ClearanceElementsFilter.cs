/*
 * Limits a pick in the host model to rooms, spaces and filled regions, each kind only when the
 * caller enables it. The linked-model filter derives from this class and reuses its type test.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;

namespace RalreRen
{
    /// <summary>
    /// Lets the user pick the host's placed rooms, spaces and filled regions, each kind when ticked.
    /// </summary>
    public class ClearanceElementsFilter : ISelectionFilter
    {
        /// <summary>
        /// Kept protected so derived filters can resolve link instances through the host document.
        /// </summary>
        protected readonly Document m_document;
        private readonly bool m_rooms, m_spaces, m_regions;

        public ClearanceElementsFilter(Document document, bool rooms, bool spaces, bool regions)
        {
            m_document = document;
            m_rooms = rooms;
            m_spaces = spaces;
            m_regions = regions;
        }

        public virtual bool AllowElement(Element elem)
        {
            return isRegion(elem);
        }

        public virtual bool AllowReference(Reference reference, XYZ position)
        {
            // References are always refused here, so a pick inside a linked model needs the
            // derived filter.
            return false;
        }

        protected bool isRegion(Element elem)
        {
            // A kind counts only when its flag is set, so rooms=false rejects a Room. Because &&
            // short-circuits, the deleted check runs only after a type test has passed.
            return ((m_rooms && elem is Room) || (m_spaces && elem is Space) || (m_regions && elem is FilledRegion)) && !RevitCommon.IsRoomSpaceDeleted(elem as SpatialElement);
        }
    }
}
