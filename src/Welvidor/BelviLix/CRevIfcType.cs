using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// An IFC type entity that a product type can be exported as.
    /// </summary>
    public class CRevIfcType
    {
        public CRevIfcType(String name)
        {
            m_name = name;
        }

        public String name
        {
            get { return m_name; }
        }

        public override String ToString()
        {
            return m_name;
        }

        private readonly String m_name;
    }
}
