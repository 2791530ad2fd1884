/*
 * Holds six independent boolean options that choose what generalizing does, such as removing
 * manufacturer data, URL links or electrical data and renaming families and types. Each property
 * reads and writes its own private field with no checks or side effects. Every option starts
 * false, because bool fields default to false.
 */
namespace Welvidor.BelviLix
{
    /// <summary>
    /// Generalizer settings.
    /// </summary>
    public class CRevGeneralizerSettings
    {
        /// <summary>
        /// Nothing here links this to removeAllManufacturerData, so both can be true or false
        /// together.
        /// </summary>
        public bool removeManufacturerData
        {
            get
            {
                return m_removeManufacturerData;
            }
            set
            {
                m_removeManufacturerData = value;
            }
        }

        public bool renameFamilyNames
        {
            get
            {
                return m_renameFamilyNames;
            }
            set
            {
                m_renameFamilyNames = value;
            }
        }

        public bool renameTypeNames
        {
            get
            {
                return m_renameTypeNames;
            }
            set
            {
                m_renameTypeNames = value;
            }
        }

        public bool removeAllManufacturerData
        {
            get
            {
                return m_removeAllManufacturerData;
            }
            set
            {
                m_removeAllManufacturerData = value;
            }
        }

        public bool removeAllURLLinks
        {
            get
            {
                return m_removeAllURLLinks;
            }
            set
            {
                m_removeAllURLLinks = value;
            }
        }

        /// <summary>
        /// The getter copies the field into a local before returning it. The result is a plain read
        /// of the field.
        /// </summary>
        public bool removeAllZallanexElectricData
        {
            get
            {
                bool removeAllZallanexElectricDataRetVal = m_removeAllZallanexElectricData;

                return removeAllZallanexElectricDataRetVal;
            }
            set
            {
                m_removeAllZallanexElectricData = value;
            }
        }

        // private field, defining properties if needed
        private bool m_removeManufacturerData;
        /// <summary>
        /// Backing fields; each is touched only by its matching property.
        /// </summary>
        private bool m_renameFamilyNames;
        private bool m_renameTypeNames;
        private bool m_removeAllManufacturerData;
        private bool m_removeAllURLLinks;
        private bool m_removeAllZallanexElectricData;
    }
}
