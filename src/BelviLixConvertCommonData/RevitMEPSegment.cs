using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLixConvertCommonData
{
    /// <summary>
    /// A converted segment, ready for Revit: its category group and shape, its end points, its
    /// size (width is the diameter of a round one) and insulation, in Revit's internal units, and
    /// the name of the Revit type it takes.
    /// </summary>
    public class RevitMEPSegment
    {
        public EnumRevitCategory RevitCateGroup { get; set; }

        public RevitMEPShape DuctShape { get; set; }

        public RevitMEPPoint StartPoint { get; set; }

        public RevitMEPPoint EndPoint { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public string InsulationMaterial { get; set; }

        public double InsulationThickness { get; set; }

        public string TypeName { get; set; }

        /// <summary>
        /// The segments of a converter's file: their list as XML, the root element Segments.
        /// </summary>
        public static List<RevitMEPSegment> read(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return (List<RevitMEPSegment>)sm_serializer.Deserialize(stream);
            }
        }

        private static readonly XmlSerializer sm_serializer = new XmlSerializer(typeof(List<RevitMEPSegment>), new XmlRootAttribute("Segments"));
    }
}
