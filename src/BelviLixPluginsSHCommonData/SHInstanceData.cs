using System.Collections.Generic;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// What a support is tied to: the MEP elements it carries and the structure it hangs from.
    /// </summary>
    public class SHInstanceData
    {
        private readonly List<SHRelationShipWithMEP> m_mep = new List<SHRelationShipWithMEP>();
        private readonly List<SHRelationshipWithStructure> m_structure = new List<SHRelationshipWithStructure>();

        public List<SHRelationShipWithMEP> getRelationshipWithMep()
        {
            return m_mep;
        }

        public List<SHRelationshipWithStructure> getRelationshipWithStructure()
        {
            return m_structure;
        }
    }
}
