// Revit's stand-in: a room's height and whether a point is in it, and the project's location. A room keeps its
// unbounded height (props "height"); its boundary is the loop of separation lines around its point. A
// ProjectLocation element turns the project (props "angle" about Z, "offset" [x, y, z]); without one, the
// active project location is the identity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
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
            IList<IList<BoundarySegment>> loops = GetBoundarySegments(new SpatialElementBoundaryOptions());
            double floor = Level?.Elevation ?? 0.0;
            if (loops.Count == 0 || point.Z < floor - 1e-9 || point.Z > floor + UnboundedHeight + 1e-9) return false;
            bool inside = false;
            foreach (BoundarySegment segment in loops[0])
            {
                XYZ a = segment.GetCurve().GetEndPoint(0), b = segment.GetCurve().GetEndPoint(1);
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
