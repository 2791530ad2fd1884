using System.Collections;

namespace BelviLix.Plugins.Features1.UI.Views.Behavior
{
    /// <summary>
    /// Orders dependency texts: independent, primary, then the dependents by their primary's name.
    /// </summary>
    public class DependencyComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            int rank(string s) => s == NorroVan.NorroVanRes.ViewManagerDuplicateIndependentKey ? 0 : s == NorroVan.NorroVanRes.ViewManagerDuplicatePrimayKey ? 1 : 2;
            int r = rank(x as string).CompareTo(rank(y as string));
            return r != 0 ? r : new NaturalStringOrderComparer().Compare(x, y);
        }
    }
}
