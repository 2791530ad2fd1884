using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Electrical.Element
{
    /// <summary>
    /// A device on a panel's circuit.
    /// </summary>
    public class ElectricalDevice
    {
        public ElectricalDevice(FamilyInstance instance)
        {
            m_instance = instance;
        }

        /// <summary>
        /// Gets the device's family instance
        /// </summary>
        public FamilyInstance Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Gets the level the device is placed on, or null
        /// </summary>
        public Level InstanceLevel
        {
            get { return m_instance.Document.GetElement(m_instance.LevelId) as Level; }
        }

        private readonly FamilyInstance m_instance;
    }
}
