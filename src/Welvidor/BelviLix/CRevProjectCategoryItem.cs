namespace Welvidor.BelviLix
{
    /// <summary>
    /// A grouping item of a project item tree, such as a category, with the id of what it groups by.
    /// </summary>
    public class CRevProjectCategoryItem : CRevProjectItem
    {
        public CRevProjectCategoryItem(long id, string name) : base(name)
        {
            this.id = id;
        }

        public long id { get; private set; }
    }
}
