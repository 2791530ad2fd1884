using System.Collections.Generic;
using System.Linq;

namespace RalreRen
{
    /// <summary>
    /// The ticked nodes of one filter tree. A node is a path of values from the tree's top (a
    /// category, or a category and a family ...); an element meets the filter when a ticked path
    /// holds only values the element has.
    /// </summary>
    public class TreeFilter
    {
        private readonly List<Dictionary<TreeOption, string>> m_paths = new List<Dictionary<TreeOption, string>>();

        public bool IsMeetTreeFilter(Dictionary<TreeOption, OptionValue> options)
        {
            return m_paths.Any(path => path.All(level => options.TryGetValue(level.Key, out OptionValue value) && value != null && value.m_value == level.Value));
        }

        /// <summary>
        /// Ticks the path of the given values; false when it was ticked already.
        /// </summary>
        public bool AddIntoTreeFilter(Dictionary<TreeOption, OptionValue> options)
        {
            Dictionary<TreeOption, string> path = options.ToDictionary(o => o.Key, o => o.Value.m_value);
            if (m_paths.Any(p => p.Count == path.Count && p.All(level => path.TryGetValue(level.Key, out string v) && v == level.Value)))
            {
                return false;
            }
            m_paths.Add(path);
            return true;
        }

        /// <summary>
        /// The values of one level among the ticked paths, each once.
        /// </summary>
        public List<string> GetValuesByTreeOption(TreeOption option)
        {
            return m_paths.Where(p => p.ContainsKey(option)).Select(p => p[option]).Distinct().ToList();
        }
    }
}
