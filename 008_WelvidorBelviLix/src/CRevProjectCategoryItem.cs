using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A node that groups products: a category, or a family whose types are the products.
    /// </summary>
    public class CRevProjectCategoryItem : CRevProjectItem
    {
        public CRevProjectCategoryItem(long id, String name)
            : base(id, name)
        {
        }
    }
}
