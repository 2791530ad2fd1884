using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// A slot of a cable tray filling set: whether it is used, its width in millimetres and the
    /// codes of the systems whose cables run in it.
    /// </summary>
    [DataContract]
    public class CableTraySlotItem
    {
        public CableTraySlotItem(int slotNumber)
        {
            SlotNumber = slotNumber;
            SystemCodes = new List<string>();
        }

        /// <summary>
        /// The slot's number, from 1.
        /// </summary>
        [DataMember]
        public int SlotNumber { get; private set; }

        [DataMember]
        public bool SlotInUse { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public List<string> SystemCodes { get; private set; }
    }
}
