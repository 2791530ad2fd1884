using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Which commands of the contextual tab the user has turned off: a text file with one disabled
    /// command id a line.
    /// </summary>
    public class CRevContextualTabConfig
    {
        public bool isItemEnabled(int commandId)
        {
            return !m_disabled.Contains(commandId);
        }

        /// <summary>
        /// Null when the file is missing or holds a line that is not a command id.
        /// </summary>
        public static CRevContextualTabConfig load(String path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            CRevContextualTabConfig config = new CRevContextualTabConfig();
            foreach (String line in File.ReadAllLines(path))
            {
                int id;
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                if (!int.TryParse(line.Trim(), out id))
                {
                    return null;
                }
                config.m_disabled.Add(id);
            }
            return config;
        }

        public CRevContextualItem itemByCommandId(long commandId)
        {
            return new CRevContextualItem(this, commandId);
        }

        public void setItemEnabled(int commandId, bool enabled)
        {
            if (enabled)
            {
                m_disabled.Remove(commandId);
            }
            else
            {
                m_disabled.Add(commandId);
            }
        }

        /// <summary>
        /// Writes the disabled command ids, a line each, making the file's folder when needed.
        /// </summary>
        public void save(String path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, m_disabled.OrderBy(id => id).Select(id => id.ToString()));
        }

        private readonly HashSet<int> m_disabled = new HashSet<int>();
    }
}
