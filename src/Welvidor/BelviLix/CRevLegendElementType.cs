using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A row of a legend: an element type and the instances of it that the legend covers.
    /// </summary>
    public class CRevLegendElementType
    {
        public CRevLegendElementType(ElementType elemType)
        {
            m_elemType = elemType;
        }

        public ElementType elemType
        {
            get { return m_elemType; }
        }

        public List<CRevElement> elements
        {
            get { return m_elements; }
        }

        private readonly ElementType m_elemType;

        private readonly List<CRevElement> m_elements = new List<CRevElement>();
    }
}
