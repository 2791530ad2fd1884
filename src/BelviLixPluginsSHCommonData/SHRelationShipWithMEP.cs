using Autodesk.Revit.DB;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// A support's tie to an MEP element it carries.
    /// </summary>
    public class SHRelationShipWithMEP
    {
        private readonly ElementId m_mepId;

        public SHRelationShipWithMEP(ElementId mepId)
        {
            m_mepId = mepId;
        }

        /// <summary>
        /// The element that is told when the support changes.
        /// </summary>
        public ElementId NotifyID()
        {
            return m_mepId;
        }
    }
}
