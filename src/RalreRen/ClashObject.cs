using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// An element in the clash check: its project and ids, its solids and box in host coordinates,
    /// whether it is a source (selection A) and a target (selection B), its hard clash tolerance
    /// and its soft clash distances at the sides, above and below.
    /// </summary>
    public class ClashObject
    {
        public string m_linkId;
        public string m_uniqueId;
        public long m_elementId;
        public string m_description;
        public List<Solid> m_solids;
        public BoundingBoxXYZ m_box;
        public bool m_isSource;
        public bool m_isTarget;
        public double m_hardTolerance;
        public double m_softWidth;
        public double m_softTop;
        public double m_softBottom;

        /// <summary>
        /// The box grown by the soft clash distances.
        /// </summary>
        public Outline softOutline()
        {
            return new Outline(new XYZ(m_box.Min.X - m_softWidth, m_box.Min.Y - m_softWidth, m_box.Min.Z - m_softBottom),
                new XYZ(m_box.Max.X + m_softWidth, m_box.Max.Y + m_softWidth, m_box.Max.Z + m_softTop));
        }
    }
}
