namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// BelviLix's handle on a Revit element.
    /// </summary>
    public class CRevElement
    {
        public CRevElement(Autodesk.Revit.DB.Element element)
        {
            m_element = element;
        }

        public Autodesk.Revit.DB.Element element
        {
            get { return m_element; }
        }

        private readonly Autodesk.Revit.DB.Element m_element;
    }
}
