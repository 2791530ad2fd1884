using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Reads the luminaires of a DIALux file (STF, as DIALux Export writes it): each luminaire
    /// type's name and manufacturer, and each luminaire placed in a room with its type, position
    /// (metres, the height over the room's floor) and rotation (degrees).
    /// </summary>
    internal class CRevDialuxImportFetcher
    {
        public CRevDialuxImportFetcher(String file)
        {
            String section = "";
            foreach (String line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    m_sections[section] = new Dictionary<String, String>();
                }
                else if (line.Contains("=") && m_sections.ContainsKey(section))
                {
                    m_sections[section][line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The luminaire types by their section: name and manufacturer.
        /// </summary>
        public Dictionary<String, KeyValuePair<String, String>> types()
        {
            return m_sections.Where(s => s.Key.StartsWith("LUM.")).ToDictionary(s => s.Key, s => new KeyValuePair<String, String>(value(s.Key, "Name"), value(s.Key, "Manufacturer")));
        }

        /// <summary>
        /// The luminaires of the rooms: each type's section, its position and its rotation.
        /// </summary>
        public List<Tuple<String, XYZ, double>> luminaires()
        {
            List<Tuple<String, XYZ, double>> luminaires = new List<Tuple<String, XYZ, double>>();
            foreach (String room in m_sections.Keys.Where(k => k.StartsWith("ROOM.")))
            {
                for (int i = 1; i <= (int)number(value(room, "NrLums")); i++)
                {
                    double[] position = value(room, "Lum" + i + ".Pos").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(number).ToArray();
                    luminaires.Add(Tuple.Create(value(room, "Lum" + i), new XYZ(position[0], position[1], position[2]), number(value(room, "Lum" + i + ".Rot"))));
                }
            }
            return luminaires;
        }

        private String value(String section, String key)
        {
            String value;
            return m_sections[section].TryGetValue(key, out value) ? value : "";
        }

        private static double number(String text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
        }

        private readonly Dictionary<String, Dictionary<String, String>> m_sections = new Dictionary<String, Dictionary<String, String>>();
    }
}
