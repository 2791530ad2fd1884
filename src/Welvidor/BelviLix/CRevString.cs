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

        /// <summary>
        /// The text with the number it ends in increased by one, keeping its leading zeros ("Supply 9"
        /// gives "Supply 10", "A-009" gives "A-010"); a text that does not end in a digit is returned as
        /// it is.
        /// </summary>
        public static String increaseNumberEndOfStr(String text)
        {
            int start = text.Length;
            while (start > 0 && Char.IsDigit(text[start - 1]))
            {
                start--;
            }
            if (start == text.Length)
            {
                return text;
            }
            // Adds one digit by digit from the end, a 9 carrying over, so a number of any length works.
            char[] digits = text.Substring(start).ToCharArray();
            int i = digits.Length - 1;
            while (i >= 0 && digits[i] == '9')
            {
                digits[i--] = '0';
            }
            if (i < 0)
            {
                return text.Substring(0, start) + "1" + new String(digits);
            }
            digits[i]++;
            return text.Substring(0, start) + new String(digits);
        }

        private static Dictionary<int, String> sm_table;
    }
}
