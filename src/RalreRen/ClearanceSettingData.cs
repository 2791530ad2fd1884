using System.Collections.Generic;
using System.Linq;

namespace RalreRen
{
    /// <summary>
    /// The clearance analysis's settings, by document (its hash code): the filter trees and the
    /// configuration.
    /// </summary>
    public class ClearanceSettingData
    {
        private readonly Dictionary<int, TreeFilterCollector> m_treeFilters = new Dictionary<int, TreeFilterCollector>();
        private readonly Dictionary<int, ClearanceConfigureData> m_configureData = new Dictionary<int, ClearanceConfigureData>();

        public TreeFilterCollector GetTreeFilterCollector(int docCode)
        {
            m_treeFilters.TryGetValue(docCode, out TreeFilterCollector collector);
            return collector;
        }

        public void SetTreeFilterCollector(TreeFilterCollector collector, int docCode)
        {
            m_treeFilters[docCode] = collector;
        }

        public ClearanceConfigureData GetConfigureData(int docCode)
        {
            if (!m_configureData.TryGetValue(docCode, out ClearanceConfigureData data))
            {
                m_configureData[docCode] = data = new ClearanceConfigureData();
            }
            return data;
        }

        /// <summary>
        /// The projects ticked in the projects tree; the current project alone without one.
        /// </summary>
        public List<string> GetProjectsByTreeFilter(TreeFilterCollector collector)
        {
            return collector != null && collector.m_allFilters.TryGetValue(TreeIndex.Projects, out TreeFilter filter)
                ? filter.GetValuesByTreeOption(TreeOption.Project) : new List<string> { RevitCommon.CurrentProjectId };
        }

        /// <summary>
        /// The categories ticked in selection B, the obstacles; null, meaning all, without a tree.
        /// </summary>
        public List<int> GetTargetCategoriesByTreeFilter(TreeFilterCollector collector)
        {
            if (collector == null)
            {
                return null;
            }
            return collector.m_allFilters.Where(f => f.Key.ToString().StartsWith("SelectionB")).SelectMany(f => f.Value.GetValuesByTreeOption(TreeOption.Category))
                .Select(v => int.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).Distinct().ToList();
        }
    }
}
