using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A product of the project: a family, a family type or an assembly type, and whether the
    /// project has instances of it.
    /// </summary>
    public class CRevProjectProductItem : CRevProjectItem
    {
        public CRevProjectProductItem(Element element, bool hasInstances)
            : base(element.Name)
        {
            m_element = element;
            m_hasInstances = hasInstances;
        }

        public Element element
        {
            get { return m_element; }
        }

        public bool hasInstances
        {
            get { return m_hasInstances; }
        }

        private readonly Element m_element;

        private readonly bool m_hasInstances;
    }
}
