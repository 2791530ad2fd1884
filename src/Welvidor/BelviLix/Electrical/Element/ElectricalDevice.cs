using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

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

        /// <summary>
        /// Gets the circuit that feeds the device, or null
        /// </summary>
        public ElectricalSystem Circuit
        {
            get
            {
                return new FilteredElementCollector(m_instance.Document).OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>()
                    .FirstOrDefault(c => c.BaseEquipment?.Id != m_instance.Id && c.Elements.Cast<Autodesk.Revit.DB.Element>().Any(e => e.Id == m_instance.Id));
            }
        }

        private readonly FamilyInstance m_instance;
    }
}
