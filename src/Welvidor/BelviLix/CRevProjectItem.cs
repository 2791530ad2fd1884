using System.Collections.Generic;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// An item of a tree of the project's products: its name and the items under it.
    /// </summary>
    public class CRevProjectItem
    {
        public CRevProjectItem(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }

        public List<CRevProjectItem> children { get; } = new List<CRevProjectItem>();

        public void addChild(CRevProjectItem item)
        {
            children.Add(item);
        }
    }
}
