using System;
using System.Collections.Generic;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Localized user interface texts, looked up by text id. Where no language table is loaded, or
    /// the table lacks the id, the caller's English fallback is used.
    /// </summary>
    public static class CRevString
    {
        public static String localStr(int id, String fallback)
        {
            String text;
            if (sm_table != null && sm_table.TryGetValue(id, out text))
            {
                return text;
            }
            return fallback;
        }

        /// <summary>
        /// The text without the characters a family name may not hold (\ / : * ? " &lt; &gt; | [ ] ; { } and
        /// ~), trimmed; null gives an empty text.
        /// </summary>
        public static String replaceIllegalRfaCharacters(String text)
        {
            if (text == null)
            {
                return String.Empty;
            }
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            foreach (char c in text)
            {
                if ("\\/:*?\"<>|[];{}~".IndexOf(c) < 0 && !Char.IsControl(c))
                {
                    result.Append(c);
                }
            }
            return result.ToString().Trim();
        }

        private static Dictionary<int, String> sm_table;
    }
}
