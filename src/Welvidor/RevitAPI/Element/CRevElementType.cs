using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// BelviLix's handle on a Revit element type.
    /// </summary>
    public class CRevElementType
    {
        public CRevElementType(ElementType elementType)
        {
            m_elementType = elementType;
        }

        public ElementType elementType
        {
            get { return m_elementType; }
        }

        private readonly ElementType m_elementType;
    }
}
