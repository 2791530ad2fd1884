using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// A named selection set of the cable tray filling: how the filling is drawn, the tray's
    /// effective size in millimetres, the reference tray and the slots.
    /// </summary>
    [DataContract]
    public class CableTrayFillingConfigItem
    {
        /// <summary>
        /// A set with the name and id, and its values cleared.
        /// </summary>
        public CableTrayFillingConfigItem(string name, string id)
        {
            Name = name;
            Id = id;
            SlotItems = new List<CableTraySlotItem>();
            Clear();
        }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The id that tells sets apart, whatever their names.
        /// </summary>
        [DataMember]
        public string Id { get; private set; }

        [DataMember]
        public bool ShowWeightPerMeter { get; set; }

        [DataMember]
        public bool ShowSlotWidths { get; set; }

        [DataMember]
        public bool ShowSlotFillingRatios { get; set; }

        /// <summary>
        /// The CRevCableTrayShape value.
        /// </summary>
        [DataMember]
        public int Shape { get; set; }

        [DataMember]
        public double ScaleFactor { get; set; }

        [DataMember]
        public int EffectiveWidth { get; set; }

        [DataMember]
        public int EffectiveHeight { get; set; }

        /// <summary>
        /// The unique id of the tray that gives the size, or empty.
        /// </summary>
        [DataMember]
        public string ReferenceCableTrayId { get; set; }

        [DataMember]
        public List<CableTraySlotItem> SlotItems { get; private set; }

        /// <summary>
        /// Resets everything but the name and id, and drops the slots.
        /// </summary>
        public void Clear()
        {
            ShowWeightPerMeter = false;
            ShowSlotWidths = false;
            ShowSlotFillingRatios = false;
            Shape = (int)CRevCableTrayShape.eTwoDimensions;
            ScaleFactor = 1.0;
            EffectiveWidth = 0;
            EffectiveHeight = 0;
            ReferenceCableTrayId = string.Empty;
            SlotItems.Clear();
        }

        /// <summary>
        /// The slot of the number, from 1; false when the set has none.
        /// </summary>
        public bool GetSlotItem(int slotNumber, out CableTraySlotItem slotItem)
        {
            slotItem = SlotItems.FirstOrDefault(s => s.SlotNumber == slotNumber);
            return slotItem != null;
        }
    }
}
