using System.Collections.Generic;
using System.Xml.Serialization;

namespace Welvidor.BelviLix.Common.Data
{
    /// <summary>
    /// The settings of a connection tool, kept in the document: the elbow angles, in degrees, that it
    /// connects with.
    /// </summary>
    public class ConnectionToolSettings
    {
        public List<double> ElbowAngles { get; set; } = new List<double>();

        [XmlIgnore]
        public List<double> ElbowAnglesDoubleList
        {
            get { return ElbowAngles; }
            set { ElbowAngles = value; }
        }

        public void Clear()
        {
            ElbowAngles.Clear();
        }
    }
}
