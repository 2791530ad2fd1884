using System.Runtime.Serialization;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// An item of a national classification: its code (short name), description, the program it
    /// belongs to, its unit and the product part class it is for.
    /// </summary>
    [DataContract]
    public class CRevClassification
    {
        [DataMember]
        public string Guid { get; set; }

        [DataMember]
        public string ShortName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Program { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public int PartClassId { get; set; }
    }
}
