using Autodesk.Revit.DB;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// A support's tie to the structure (a beam, slab or wall) it hangs from.
    /// </summary>
    public class SHRelationshipWithStructure
    {
        private readonly ElementId m_structureId;

        public SHRelationshipWithStructure(ElementId structureId)
        {
            m_structureId = structureId;
        }

        public ElementId NotifyID()
        {
            return m_structureId;
        }
    }
}
