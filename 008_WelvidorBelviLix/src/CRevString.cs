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

        private static Dictionary<int, String> sm_table;
    }
}
