using System.Runtime.Serialization;

namespace Welvidor.BelviLix.Common.Data.Serialization
{
    /// <summary>
    /// A system of the project: its code and name.
    /// </summary>
    [DataContract]
    public class CRevSystemData
    {
        public CRevSystemData(string code, string name)
        {
            Code = code;
            Name = name;
        }

        [DataMember]
        public string Code { get; private set; }

        [DataMember]
        public string Name { get; private set; }
    }
}
