using System.Collections;

namespace BelviLix.Plugins.Features1.UI.Views.Behavior
{
    /// <summary>
    /// WPFAPI's natural text order ("P2" before "P10"), also for a grid column's values.
    /// </summary>
    public class NaturalStringOrderComparer : Welvidor.WPFAPI.Utils.NaturalStringOrderComparer, IComparer
    {
        public int Compare(object x, object y)
        {
            return base.Compare(x?.ToString(), y?.ToString());
        }
    }
}
