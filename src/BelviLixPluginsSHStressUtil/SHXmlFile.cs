/*
 * Persists whole lists with an XmlSerializer typed as List<T>, so reading and writing must use the
 * same T; write replaces the file's content rather than merging with it.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// A list kept as an XML file; a missing file holds an empty list.
    /// </summary>
    internal static class SHXmlFile
    {
        internal static List<T> read<T>(string file)
        {
            if (!File.Exists(file))
            {
                return new List<T>();
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
            }
        }

        internal static void write<T>(List<T> items, string file)
        {
            // Creates the file's folder first so that the first save succeeds; a folder that
            // already exists is left as it is.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = File.Create(file))
            {
                new XmlSerializer(typeof(List<T>)).Serialize(stream, items);
            }
        }
    }
}
