// Revit's stand-in: the faces and edges of the stand-in's solids (all planar), and the sizes of
// MEP segments (Segment, MEPSize). Faces and edges carry no references.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Solid
    {
        public FaceArray Faces => new FaceArray(m_pieces.SelectMany(p => p).Select(f => (Face)new PlanarFace(f)));
        public EdgeArray Edges => new EdgeArray(m_pieces.SelectMany(p => p).SelectMany(f => f.Select((q, i) => new Edge(q, f[(i + 1) % f.Length]))));
    }

    public abstract partial class Face : GeometryObject
    {
        internal readonly XYZ[] m_corners;
        internal Face(XYZ[] corners) { m_corners = corners; }
        public EdgeArrayArray EdgeLoops => new EdgeArrayArray(new[] { new EdgeArray(m_corners.Select((q, i) => new Edge(q, m_corners[(i + 1) % m_corners.Length]))) });
        public Reference Reference => null;
        public double Area => Solid.normalOf(m_corners).GetLength() / 2;
        public XYZ ComputeNormal(UV point) => Solid.normalOf(m_corners).Normalize();
    }

    public partial class PlanarFace : Face
    {
        internal PlanarFace(XYZ[] corners) : base(corners) { }
        public XYZ FaceNormal => Solid.normalOf(m_corners).Normalize();
        public XYZ Origin => m_corners[0];
        // The face's own axes: along its first edge, and across it in its plane.
        private XYZ uAxis => (m_corners[1] - m_corners[0]).Normalize();
        private XYZ vAxis => FaceNormal.CrossProduct(uAxis);
        private UV uvOf(XYZ p) => new UV((p - Origin).DotProduct(uAxis), (p - Origin).DotProduct(vAxis));

        /// <summary>The point's projection on the face's plane, with its coordinates in the face.</summary>
        public IntersectionResult Project(XYZ point)
        {
            // Projects onto the face's whole plane, so a point beyond the outline still gets a
            // result, where Revit returns null.
            XYZ q = point - FaceNormal * (point - Origin).DotProduct(FaceNormal);
            return new IntersectionResult(q, q.DistanceTo(point), 0) { m_uv = uvOf(q) };
        }

        /// <summary>Whether face coordinates lie within the face's outline (on it counts).</summary>
        public bool IsInside(UV point)
        {
            List<UV> poly = m_corners.Select(uvOf).ToList();
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                UV a = poly[i], b = poly[j];
                double cross = (b.U - a.U) * (point.V - a.V) - (b.V - a.V) * (point.U - a.U);
                if (System.Math.Abs(cross) < 1e-9 && point.U >= System.Math.Min(a.U, b.U) - 1e-9 && point.U <= System.Math.Max(a.U, b.U) + 1e-9
                    && point.V >= System.Math.Min(a.V, b.V) - 1e-9 && point.V <= System.Math.Max(a.V, b.V) + 1e-9) return true;
                if ((a.V > point.V) != (b.V > point.V) && point.U < (b.U - a.U) * (point.V - a.V) / (b.V - a.V) + a.U) inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>The stand-in's solids have no curved faces; the type is there for callers that look for them.</summary>
    public partial class CylindricalFace : Face
    {
        private CylindricalFace() : base(new XYZ[0]) { }
        public XYZ Axis => XYZ.BasisZ;
    }

    public partial class Edge : GeometryObject
    {
        private readonly Line m_line;
        internal Edge(XYZ a, XYZ b) { m_line = Line.CreateBound(a, b); }
        public Curve AsCurve() => m_line;
        public IList<XYZ> Tessellate() => m_line.Tessellate();
    }

    public partial class FaceArray : IEnumerable
    {
        private readonly List<Face> m_items;
        internal FaceArray(IEnumerable<Face> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public partial class EdgeArray : IEnumerable
    {
        private readonly List<Edge> m_items;
        internal EdgeArray(IEnumerable<Edge> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public partial class EdgeArrayArray : IEnumerable
    {
        private readonly List<EdgeArray> m_items;
        internal EdgeArrayArray(IEnumerable<EdgeArray> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public abstract partial class Curve
    {
        public Reference Reference => null;
    }

    public partial class MEPSize
    {
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter; InnerDiameter = innerDiameter; OuterDiameter = outerDiameter; UsedInSizeLists = usedInSizeLists; UsedInSizing = usedInSizing;
        }
        public double NominalDiameter { get; }
        public double InnerDiameter { get; }
        public double OuterDiameter { get; }
        public bool UsedInSizeLists { get; }
        public bool UsedInSizing { get; }
    }

    public partial class Segment : ElementType
    {
        private List<MEPSize> sizes => (List<MEPSize>)(m_props.TryGetValue("sizes", out object s) ? s : m_props["sizes"] = new List<MEPSize>());
        public ICollection<MEPSize> GetSizes() => sizes.ToList();
        public void AddSize(MEPSize size)
        {
            Document?.checkModifiable();
            if (sizes.Any(s => System.Math.Abs(s.NominalDiameter - size.NominalDiameter) < 1e-9)) throw new Exceptions.ArgumentException("The segment has the size already.");
            m_props["sizes"] = new List<MEPSize>(sizes) { size };
            Document?.markModified(this);
        }
    }
}
