using System.Collections.Generic;
using System.Linq;

namespace RalreRen
{
    /// <summary>
    /// The clash check's first pass: the elements read, by element id, and the pairs of a source
    /// and a target whose boxes, grown by the soft clash distances, meet.
    /// </summary>
    public class ClashBroadphase
    {
        private readonly List<ClashObject> m_objects = new List<ClashObject>();

        /// <summary>
        /// The unique id of each element id read, kept for elements deleted since.
        /// </summary>
        internal readonly Dictionary<long, string> m_eleIdToUniqueId = new Dictionary<long, string>();

        public void add(ClashObject obj)
        {
            m_objects.Add(obj);
            m_eleIdToUniqueId[obj.m_elementId] = obj.m_uniqueId;
        }

        public void clear()
        {
            m_objects.Clear();
            m_eleIdToUniqueId.Clear();
        }

        public int count => m_objects.Count;

        /// <summary>
        /// Pairs ordered by the X of their boxes, each pair once, the source first.
        /// </summary>
        public IEnumerable<ClashResult> candidatePairs()
        {
            List<ClashObject> sorted = m_objects.OrderBy(o => o.softOutline().MinimumPoint.X).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                for (int j = i + 1; j < sorted.Count && sorted[j].softOutline().MinimumPoint.X <= sorted[i].softOutline().MaximumPoint.X; j++)
                {
                    ClashObject a = sorted[i], b = sorted[j];
                    if (!a.softOutline().Intersects(b.softOutline(), 0))
                    {
                        continue;
                    }
                    if (a.m_isSource && b.m_isTarget)
                    {
                        yield return new ClashResult { m_source = a, m_target = b };
                    }
                    else if (b.m_isSource && a.m_isTarget)
                    {
                        yield return new ClashResult { m_source = b, m_target = a };
                    }
                }
            }
        }
    }
}
