using System;

namespace MrvProperty
{
    /// <summary>
    /// A property that BelviLix reads from element types: one of Revit's own, or a shared parameter
    /// found by its GUID.
    /// </summary>
    public class CProperty
    {
        public enum PropertyIdType
        {
            RevitProperty,
            SharedParameter
        }

        public CProperty(CRvtProperty.Id id)
        {
            m_idType = PropertyIdType.RevitProperty;
            m_id = id;
            m_guid = "";
        }

        /// <summary>
        /// A shared parameter's property; its Revit property id is not read.
        /// </summary>
        public CProperty(String guid)
        {
            m_idType = PropertyIdType.SharedParameter;
            m_guid = guid;
        }

        /// <summary>
        /// The property a text names: a GUID names a shared parameter, else the name of a Revit
        /// property; null when it names neither.
        /// </summary>
        public static CProperty parse(String text)
        {
            Guid guid;
            CRvtProperty.Id id;
            if (Guid.TryParse(text, out guid))
            {
                return new CProperty(guid.ToString());
            }
            return Enum.TryParse(text, true, out id) && Enum.IsDefined(typeof(CRvtProperty.Id), id) ? new CProperty(id) : null;
        }

        public PropertyIdType idType()
        {
            return m_idType;
        }

        public CRvtProperty.Id id()
        {
            return m_id;
        }

        public String guid()
        {
            return m_guid;
        }

        private readonly PropertyIdType m_idType;

        private readonly CRvtProperty.Id m_id;

        private readonly String m_guid;
    }
}
