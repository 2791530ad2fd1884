using System.IO;
using System.Xml.Serialization;

namespace Welvidor.BelviLix.Interop.SerializeXml
{
    /// <summary>
    /// Settings kept as an XML file of their own, written and read with the XML serializer.
    /// </summary>
    public abstract class CRevSerializeXmlBase
    {
        /// <summary>
        /// Writes the settings to the file, making its folder when needed.
        /// </summary>
        public void save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
            {
                new XmlSerializer(GetType()).Serialize(writer, this);
            }
        }

        /// <summary>
        /// The settings read from the file; null when there is no file.
        /// </summary>
        public static T load<T>(string path) where T : CRevSerializeXmlBase
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (StreamReader reader = new StreamReader(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
