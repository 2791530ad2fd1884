using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The end connectors of an element, the ones other elements join to.
    /// </summary>
    public class CRevEndConnectors
    {
        public CRevEndConnectors(Autodesk.Revit.DB.Element element)
        {
            m_connectors = CRevElement.connectors(element).Where(c => c.ConnectorType == ConnectorType.End).ToList();
        }

        /// <summary>
        /// The connector of the id, or null.
        /// </summary>
        public CRevConnector connectorById(int id)
        {
            Connector connector = m_connectors.FirstOrDefault(c => c.Id == id);
            return connector == null ? null : new CRevConnector(connector);
        }

        public CRevConnector connectorAt(int index)
        {
            return new CRevConnector(m_connectors[index]);
        }

        private readonly List<Connector> m_connectors;
    }
}
