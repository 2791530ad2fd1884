using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// What a cable tray filling element keeps: the set it was drawn with and a conduit of each of
    /// its cable packets, by unique id.
    /// </summary>
    [DataContract]
    public class CableTrayFillingElementData
    {
        public CableTrayFillingElementData(CableTrayFillingConfigItem configItem, List<string> packetIds)
        {
            ConfigItem = configItem;
            PacketIds = packetIds;
        }

        [DataMember]
        public CableTrayFillingConfigItem ConfigItem { get; private set; }

        [DataMember]
        public List<string> PacketIds { get; private set; }
    }
}
