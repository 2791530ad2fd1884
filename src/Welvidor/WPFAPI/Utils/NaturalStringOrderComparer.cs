/*
 * Orders texts by walking both with two indices. Where both sit on a digit, each whole digit run
 * is cut out, stripped of leading zeros and compared as a number, so "P007" equals "P7". Elsewhere
 * one character at a time is compared by the current culture without case.
 */
using System;
using System.Collections.Generic;

namespace Welvidor.WPFAPI.Utils
{
    /// <summary>
    /// Compares texts as a person reads them: runs of digits compare by their number, the rest
    /// without case, so "P2" comes before "P10". Null comes first.
    /// </summary>
    public class NaturalStringOrderComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
            {
                // Null sorts first; two nulls are equal.
                return x == null ? (y == null ? 0 : -1) : 1;
            }
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string nx = x.Substring(si, i - si).TrimStart('0');
                    string ny = y.Substring(sj, j - sj).TrimStart('0');
                    // With leading zeros gone, the longer run is the larger number, so "10" beats
                    // "9" without parsing, and runs of any length cannot overflow.
                    int result = nx.Length != ny.Length ? nx.Length.CompareTo(ny.Length) : string.CompareOrdinal(nx, ny);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int result = string.Compare(x, i, y, j, 1, StringComparison.CurrentCultureIgnoreCase);
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }
            // When one text runs out, the one with characters left is larger: "P2" against "P2a"
            // gives 0.CompareTo(1), which is -1.
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
