using System.Collections;
using Welvidor.WPFAPI.Utils;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// Orders system type rows by their name as a person reads it ("Supply 2" before "Supply 10").
    /// </summary>
    public class SystemTypeNameComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return sm_comparer.Compare(((SystemTypeItemVM)x).Name.ValueString, ((SystemTypeItemVM)y).Name.ValueString);
        }

        private static readonly NaturalStringOrderComparer sm_comparer = new NaturalStringOrderComparer();
    }
}
