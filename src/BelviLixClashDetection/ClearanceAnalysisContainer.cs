using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BelviLixClashDetection
{
    /// <summary>
    /// A document's clearance analysis of regions, each kept by its project's id and its unique id:
    /// the regions analysed, their groups of raised and lowered floors, their outlines, the boxes
    /// of the elements read, the heights each region must keep clear and the texts that show them.
    /// </summary>
    public class ClearanceAnalysisContainer
    {
        private readonly Dictionary<string, HashSet<string>> m_objectsInDraw = new Dictionary<string, HashSet<string>>();
        private readonly Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>> m_regionGroups = new Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>>();
        private readonly Dictionary<string, Dictionary<string, List<CurveLoop>>> m_profiles = new Dictionary<string, Dictionary<string, List<CurveLoop>>>();
        private readonly Dictionary<string, Dictionary<string, double[]>> m_elementCache = new Dictionary<string, Dictionary<string, double[]>>();
        private readonly Dictionary<string, Dictionary<string, double>> m_expectedHeights = new Dictionary<string, Dictionary<string, double>>();

        /// <summary>
        /// The text note that shows each region's clear height.
        /// </summary>
        internal readonly Dictionary<string, ElementId> m_heightTexts = new Dictionary<string, ElementId>();

        private static TValue entry<TValue>(Dictionary<string, TValue> map, string key) where TValue : new()
        {
            if (!map.TryGetValue(key, out TValue value))
            {
                map[key] = value = new TValue();
            }
            return value;
        }

        public Dictionary<string, HashSet<string>> getAllObjectIdsInDraw()
        {
            return m_objectsInDraw;
        }

        /// <summary>
        /// Adds regions to those analysed.
        /// </summary>
        public void addObjectsInDraw(Dictionary<string, HashSet<string>> regions)
        {
            foreach (KeyValuePair<string, HashSet<string>> link in regions)
            {
                entry(m_objectsInDraw, link.Key).UnionWith(link.Value);
            }
        }

        public Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>> getRegionGroups()
        {
            return m_regionGroups;
        }

        public void clearElementProfile()
        {
            m_profiles.Clear();
        }

        public void updateElementProfile(string linkId, string objectId, List<CurveLoop> profiles)
        {
            entry(m_profiles, linkId)[objectId] = profiles;
        }

        public List<CurveLoop> getElementProfile(string linkId, string objectId)
        {
            return m_profiles.TryGetValue(linkId, out Dictionary<string, List<CurveLoop>> link) && link.TryGetValue(objectId, out List<CurveLoop> p) ? p : null;
        }

        /// <summary>
        /// Keeps the element's box and thickness; true when they are new or changed.
        /// </summary>
        public bool updateRevitElementCache(string linkId, string objectId, XYZ min, XYZ max, double thickness)
        {
            double[] values = { min.X, min.Y, min.Z, max.X, max.Y, max.Z, thickness };
            Dictionary<string, double[]> link = entry(m_elementCache, linkId);
            bool changed = !link.TryGetValue(objectId, out double[] old) || !old.SequenceEqual(values);
            link[objectId] = values;
            return changed;
        }

        public void updateExpectedHeight(string linkId, string objectId, double expectHeight)
        {
            entry(m_expectedHeights, linkId)[objectId] = expectHeight;
        }

        public bool getExpectedHeight(string linkId, string objectId, ref double expectHeight)
        {
            if (m_expectedHeights.TryGetValue(linkId, out Dictionary<string, double> link) && link.TryGetValue(objectId, out double h))
            {
                expectHeight = h;
                return true;
            }
            return false;
        }

        public Dictionary<string, Dictionary<string, double>> getAllExpectedHeights()
        {
            return m_expectedHeights;
        }
    }
}
