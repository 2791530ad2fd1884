using System.Collections.Generic;

namespace RalreRen
{
    /// <summary>
    /// The filter trees of a clash or clearance setting; a tree that is not there filters nothing.
    /// </summary>
    public class TreeFilterCollector
    {
        public Dictionary<TreeIndex, TreeFilter> m_allFilters = new Dictionary<TreeIndex, TreeFilter>();
    }
}
