using System;
using System.Collections;

namespace BelviLix.Plugins.Features1.UI.Views.Behavior
{
    /// <summary>
    /// Orders a column of numbers by value.
    /// </summary>
    public class DoubleOrderComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Convert.ToDouble(x ?? 0.0).CompareTo(Convert.ToDouble(y ?? 0.0));
        }
    }
}
