using System.Collections.Generic;
using System.Linq;

namespace RalreRen
{
    /// <summary>
    /// The clash check's settings, by document (its hash code): the filter trees, real time
    /// checking, the configuration, whether closed worksets are read and the views to check in.
    /// </summary>
    public class ClashSettingData
    {
        private readonly Dictionary<int, TreeFilterCollector> m_treeFilters = new Dictionary<int, TreeFilterCollector>();
        private readonly Dictionary<int, bool> m_realTime = new Dictionary<int, bool>();
        private readonly Dictionary<int, ConfigureData> m_configureData = new Dictionary<int, ConfigureData>();
        private readonly HashSet<int> m_includeClosedWorksets = new HashSet<int>();
        private readonly Dictionary<int, List<long>> m_viewRanges = new Dictionary<int, List<long>>();

        /// <summary>
        /// The product checks soft clashes (distances) beside hard ones.
        /// </summary>
        public static bool IsSupportSoftClash()
        {
            return true;
        }

        public TreeFilterCollector GetTreeFilterCollector(int docCode)
        {
            m_treeFilters.TryGetValue(docCode, out TreeFilterCollector collector);
            return collector;
        }

        public void SetTreeFilterCollector(TreeFilterCollector collector, int docCode)
        {
            m_treeFilters[docCode] = collector;
        }

        public bool GetRealTimeON(int docCode)
        {
            return m_realTime.TryGetValue(docCode, out bool on) && on;
        }

        public void SetRealTimeON(int docCode, bool on)
        {
            m_realTime[docCode] = on;
        }

        public ConfigureData GetConfigureData(int docCode)
        {
            if (!m_configureData.TryGetValue(docCode, out ConfigureData data))
            {
                m_configureData[docCode] = data = new ConfigureData();
            }
            return data;
        }

        public bool GetInculdeClosedWorkset(int docCode)
        {
            return m_includeClosedWorksets.Contains(docCode);
        }

        /// <summary>
        /// The ids of the views the user chose to check in; empty when none was chosen.
        /// </summary>
        public List<long> GetViewRange(int docCode)
        {
            m_viewRanges.TryGetValue(docCode, out List<long> views);
            return views ?? new List<long>();
        }

        /// <summary>
        /// The projects ticked in the projects tree; null, meaning all, without one.
        /// </summary>
        public List<string> GetProjectsByTreeFilter(TreeFilterCollector collector)
        {
            return collector != null && collector.m_allFilters.TryGetValue(TreeIndex.Projects, out TreeFilter filter) ? filter.GetValuesByTreeOption(TreeOption.Project) : null;
        }

        /// <summary>
        /// The categories ticked in selection A or B; null, meaning all, without a tree.
        /// </summary>
        public List<int> GetCategoriesByTreeFilter(TreeFilterCollector collector)
        {
            if (collector == null)
            {
                return null;
            }
            return collector.m_allFilters.Where(f => f.Key.ToString().StartsWith("Selection")).SelectMany(f => f.Value.GetValuesByTreeOption(TreeOption.Category))
                .Select(v => int.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).Distinct().ToList();
        }
    }
}
