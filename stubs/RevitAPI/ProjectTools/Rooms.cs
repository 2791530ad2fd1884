// Revit's stand-in: a room's boundary and height, and the project's location. A room keeps its boundary as
// the corners of one loop (props "boundary": x1, y1, x2, y2 ...) at its level and its unbounded height
// (props "height"). A ProjectLocation element turns the project (props "angle" about Z, "offset" [x, y, z]);
// without one, the active project location is the identity.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    public partial class SpatialElementBoundaryOptions
    {
    }

    public partial class BoundarySegment
    {
        private readonly Curve m_curve;
        internal BoundarySegment(Curve curve) { m_curve = curve; }
        public Curve GetCurve() => m_curve;
        public ElementId ElementId => ElementId.InvalidElementId;
    }

    public partial class SpatialElement
    {
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            List<XYZ> corners = corners2d();
            IList<BoundarySegment> loop = corners.Select((p, i) => new BoundarySegment(Line.CreateBound(p, corners[(i + 1) % corners.Count]))).ToList();
            return loop.Count < 3 ? new List<IList<BoundarySegment>>() : new List<IList<BoundarySegment>> { loop };
        }

        internal List<XYZ> corners2d()
        {
            List<double> xy = m_props.TryGetValue("boundary", out object b) ? ((List<object>)b).Select(Convert.ToDouble).ToList() : new List<double>();
            double z = Level?.Elevation ?? 0.0;
            return Enumerable.Range(0, xy.Count / 2).Select(i => new XYZ(xy[2 * i], xy[2 * i + 1], z)).ToList();
        }
    }

    public partial class ProjectLocation : Element
    {
        public Transform GetTransform()
        {
            double angle = m_props.TryGetValue("angle", out object a) ? Convert.ToDouble(a) : 0.0;
            Transform t = Transform.CreateRotation(XYZ.BasisZ, angle);
            if (m_props.TryGetValue("offset", out object o)) { List<double> v = ((List<object>)o).Select(Convert.ToDouble).ToList(); t.Origin = new XYZ(v[0], v[1], v[2]); }
            return t;
        }
    }

    public partial class Transform
    {
        /// <summary>Whether the basis is orthonormal, as a rotation's and a translation's are.</summary>
        public bool IsConformal
            => Math.Abs(BasisX.GetLength() - 1) < 1e-9 && Math.Abs(BasisY.GetLength() - 1) < 1e-9 && Math.Abs(BasisZ.GetLength() - 1) < 1e-9
               && Math.Abs(BasisX.DotProduct(BasisY)) < 1e-9 && Math.Abs(BasisY.DotProduct(BasisZ)) < 1e-9 && Math.Abs(BasisZ.DotProduct(BasisX)) < 1e-9;
    }

    public partial class Document
    {
        public ProjectLocation ActiveProjectLocation => m_elements.Values.OfType<ProjectLocation>().FirstOrDefault() ?? new ProjectLocation();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room
    {
        public Room() { m_category = BuiltInCategory.OST_Rooms; }
        public double UnboundedHeight => m_props.TryGetValue("height", out object h) ? Convert.ToDouble(h) : 0.0;

        /// <summary>Whether the point is within the room's boundary and between its floor and its height.</summary>
        public bool IsPointInRoom(XYZ point)
        {
            List<XYZ> c = corners2d();
            double floor = Level?.Elevation ?? 0.0;
            if (c.Count < 3 || point.Z < floor - 1e-9 || point.Z > floor + UnboundedHeight + 1e-9) return false;
            bool inside = false;
            for (int i = 0, j = c.Count - 1; i < c.Count; j = i++)
                if ((c[i].Y > point.Y) != (c[j].Y > point.Y) && point.X < (c[j].X - c[i].X) * (point.Y - c[i].Y) / (c[j].Y - c[i].Y) + c[i].X)
                    inside = !inside;
            return inside;
        }
    }
}
