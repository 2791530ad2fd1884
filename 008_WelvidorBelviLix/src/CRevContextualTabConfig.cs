using System;
using System.Collections.Generic;
using System.IO;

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

        private readonly HashSet<int> m_disabled = new HashSet<int>();
    }
}
