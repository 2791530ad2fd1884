using System;
using System.Collections.Generic;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A node of the tree of a project's products: a category, or a product, each with the items
    /// under it.
    /// </summary>
    public abstract class CRevProjectItem
    {
        protected CRevProjectItem(long id, String name)
        {
            m_id = id;
            m_name = name;
        }

        /// <summary>
        /// The category's or the element's id.
        /// </summary>
        public long id
        {
            get { return m_id; }
        }

        public String name
        {
            get { return m_name; }
        }

        public List<CRevProjectItem> children
        {
            get { return m_children; }
        }

        public void addChild(CRevProjectItem child)
        {
            m_children.Add(child);
        }

        private readonly long m_id;

        private readonly String m_name;

        private readonly List<CRevProjectItem> m_children = new List<CRevProjectItem>();
    }
}
