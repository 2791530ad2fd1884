using System.Collections;
using NorroVan.Models;

namespace BelviLix.Plugins.Features1.UI.Views.Behavior
{
    /// <summary>
    /// Orders a column of items by the text they show, naturally.
    /// </summary>
    public class SimpleItemStringOrderComparer : NaturalStringOrderComparer, IComparer
    {
        public new int Compare(object x, object y)
        {
            return base.Compare((x as SimpleItemData)?.Display ?? x?.ToString(), (y as SimpleItemData)?.Display ?? y?.ToString());
        }
    }
}
