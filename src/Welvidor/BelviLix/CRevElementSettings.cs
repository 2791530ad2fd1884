using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The named settings BelviLix keeps on an element: a parameter of the element, else of its
    /// type.
    /// </summary>
    public class CRevElementSettings
    {
        public CRevElementSettings(Element element)
        {
            m_element = element;
        }

        /// <summary>
        /// The setting as text; empty when the element and its type lack it.
        /// </summary>
        public string value(string name)
        {
            Parameter parameter = find(name);
            if (parameter == null)
            {
                return string.Empty;
            }
            return (parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString()) ?? string.Empty;
        }

        /// <summary>
        /// The setting's parameter on the element, else on its type; null when neither has it.
        /// </summary>
        public Parameter find(string name)
        {
            Parameter parameter = m_element.LookupParameter(name);
            if (parameter == null && m_element.Document != null)
            {
                parameter = m_element.Document.GetElement(m_element.GetTypeId())?.LookupParameter(name);
            }
            return parameter;
        }

        private readonly Element m_element;
    }
}
