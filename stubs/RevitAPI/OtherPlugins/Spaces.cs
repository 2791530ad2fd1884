// Revit's stand-in: what the project wizard's spaces page calls: curve arrays, model lines, room and
// space separation lines, the plan topology of a level (the closed loops of its separation lines),
// spaces placed in them and their boundaries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public partial class CurveArray : IEnumerable<Curve>
    {
        private readonly List<Curve> m_curves = new List<Curve>();
        public void Append(Curve curve) => m_curves.Add(curve);
        public bool IsEmpty => m_curves.Count == 0;
        public int Size => m_curves.Count;
        public IEnumerator<Curve> GetEnumerator() => m_curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ModelLine : ModelCurve { }

    public partial class ModelCurveArray : IEnumerable<ModelCurve>
    {
        internal readonly List<ModelCurve> m_items = new List<ModelCurve>();
        public int Size => m_items.Count;
        public IEnumerator<ModelCurve> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class SpatialElementBoundaryOptions { }

    public partial class BoundarySegment
    {
        internal BoundarySegment(ElementId id, Curve curve) { ElementId = id; m_curve = curve; }
        private readonly Curve m_curve;
        public ElementId ElementId { get; }
        public Curve GetCurve() => m_curve;
    }

    /// <summary>
    /// A closed loop of a level's separation lines: its corners in order.
    /// </summary>
    public partial class PlanCircuit
    {
        internal PlanCircuit(List<XYZ> corners, List<CurveElement> lines) { m_corners = corners; m_lines = lines; }
        internal readonly List<XYZ> m_corners;
        internal readonly List<CurveElement> m_lines;
        /// <summary>
        /// Corners are joined by straight edges, so an arc among the loop's lines counts as its
        /// chord, where Revit measures the curved loop.
        /// </summary>
        public double Area => Math.Abs(m_corners.Select((p, i) => p.X * m_corners[(i + 1) % m_corners.Count].Y - m_corners[(i + 1) % m_corners.Count].X * p.Y).Sum()) / 2;
        /// <summary>The loop's centre of corners (inside a convex loop).</summary>
        public UV GetPointInside() => new UV(m_corners.Average(p => p.X), m_corners.Average(p => p.Y));
        internal bool contains(XYZ p)
        {
            bool inside = false;
            for (int i = 0, j = m_corners.Count - 1; i < m_corners.Count; j = i++)
                if ((m_corners[i].Y > p.Y) != (m_corners[j].Y > p.Y) && p.X < (m_corners[j].X - m_corners[i].X) * (p.Y - m_corners[i].Y) / (m_corners[j].Y - m_corners[i].Y) + m_corners[i].X)
                    inside = !inside;
            return inside;
        }
    }

    public partial class PlanTopology
    {
        internal PlanTopology(List<PlanCircuit> circuits) { Circuits = circuits; }
        public IEnumerable<PlanCircuit> Circuits { get; }
    }

    public partial class Document
    {
        /// <summary>
        /// The closed loops of the level's room and space separation lines; a loop is a chain of lines
        /// whose ends each meet one other line.
        /// </summary>
        public PlanTopology get_PlanTopology(Level level, Phase phase) => new PlanTopology(circuits(level));

        /// <summary>
        /// Only room and space separation lines bound loops here; Revit's plan topology also takes
        /// walls and other room-bounding elements into account.
        /// </summary>
        internal List<PlanCircuit> circuits(Level level)
        {
            List<CurveElement> lines = m_elements.Values.OfType<CurveElement>()
                .Where(c => (c.m_category == BuiltInCategory.OST_RoomSeparationLines || c.m_category == BuiltInCategory.OST_MEPSpaceSeparationLines) && c.LevelId == level.Id && c.GeometryCurve != null).ToList();
            List<PlanCircuit> result = new List<PlanCircuit>();
            while (lines.Count > 0)
            {
                CurveElement first = lines[0];
                List<CurveElement> loop = new List<CurveElement> { first };
                List<XYZ> corners = new List<XYZ> { first.GeometryCurve.GetEndPoint(0) };
                XYZ end = first.GeometryCurve.GetEndPoint(1);
                lines.RemoveAt(0);
                while (!end.IsAlmostEqualTo(corners[0], 1e-6))
                {
                    CurveElement next = lines.FirstOrDefault(l => l.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(end, 1e-6) || l.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(end, 1e-6));
                    if (next == null) break;
                    lines.Remove(next);
                    loop.Add(next);
                    corners.Add(end);
                    end = next.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(end, 1e-6) ? next.GeometryCurve.GetEndPoint(1) : next.GeometryCurve.GetEndPoint(0);
                }
                if (end.IsAlmostEqualTo(corners[0], 1e-6) && corners.Count >= 3) result.Add(new PlanCircuit(corners, loop));
            }
            return result;
        }

        /// <summary>
        /// The space of the phase whose loop holds the point.
        /// </summary>
        public Space GetSpaceAtPoint(XYZ point, Phase phase)
            => m_elements.Values.OfType<Space>().FirstOrDefault(s => s.Level != null && (phase == null || s.get_Parameter(BuiltInParameter.ROOM_PHASE)?.AsElementId() == phase.Id)
                && s.Location is LocationPoint lp && circuits(s.Level).Any(c => c.contains(lp.Point) && c.contains(point)));
    }

    public partial class SpatialElement
    {
        /// <summary>
        /// The loop of separation lines around the element's point.
        /// </summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            PlanCircuit circuit = Level == null || !(Location is LocationPoint lp) ? null : Document.circuits(Level).FirstOrDefault(c => c.contains(lp.Point));
            // Segments keep each line's own direction, so one curve's end need not meet the next
            // curve's start, unlike Revit's chained boundary segments; the options are ignored.
            return circuit == null ? new List<IList<BoundarySegment>>()
                : new List<IList<BoundarySegment>> { circuit.m_lines.Select(l => new BoundarySegment(l.Id, l.GeometryCurve)).ToList() };
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public DB.CurveArray NewCurveArray() => new DB.CurveArray();
    }

    public partial class Document
    {
        /// <summary>
        /// The sketch plane is ignored, and the lines take the view's level, whereas Revit places
        /// them on the given sketch plane.
        /// </summary>
        public DB.ModelCurveArray NewSpaceBoundaryLines(DB.SketchPlane sketchPlane, DB.CurveArray curves, DB.View view)
            => separationLines(DB.BuiltInCategory.OST_MEPSpaceSeparationLines, curves, view);

        public DB.ModelCurveArray NewRoomBoundaryLines(DB.SketchPlane sketchPlane, DB.CurveArray curves, DB.View view)
            => separationLines(DB.BuiltInCategory.OST_RoomSeparationLines, curves, view);

        private DB.ModelCurveArray separationLines(DB.BuiltInCategory category, DB.CurveArray curves, DB.View view)
        {
            m_doc.checkModifiable();
            DB.ModelCurveArray result = new DB.ModelCurveArray();
            foreach (DB.Curve curve in curves)
            {
                DB.ModelCurve line = new DB.ModelCurve { m_category = category, Location = new DB.LocationCurve(curve), LevelId = view.LevelId };
                m_doc.AddElement(line, "");
                result.m_items.Add(line);
            }
            return result;
        }

        /// <summary>
        /// A space of the phase on the level at the point; its area is that of the loop around it.
        /// </summary>
        public Space NewSpace(DB.Level level, DB.Phase phase, DB.UV point)
        {
            m_doc.checkModifiable();
            DB.XYZ at = new DB.XYZ(point.U, point.V, level.Elevation);
            Space space = new Space { m_category = DB.BuiltInCategory.OST_MEPSpaces, LevelId = level.Id, Location = new DB.LocationPoint(at) };
            space.m_props["area"] = m_doc.circuits(level).FirstOrDefault(c => c.contains(at))?.Area ?? 0.0;
            int number = m_doc.m_elements.Values.OfType<Space>().Count() + 1;
            space.AddParameter("Name", DB.StorageType.String, "Space", Guid.Empty, DB.BuiltInParameter.ROOM_NAME);
            space.AddParameter("Number", DB.StorageType.String, number.ToString(), Guid.Empty, DB.BuiltInParameter.ROOM_NUMBER);
            space.AddParameter("Phase", DB.StorageType.ElementId, phase?.Id ?? DB.ElementId.InvalidElementId, Guid.Empty, DB.BuiltInParameter.ROOM_PHASE);
            space.AddParameter("Base Offset", DB.StorageType.Double, 0.0, Guid.Empty, DB.BuiltInParameter.ROOM_LOWER_OFFSET);
            space.AddParameter("Limit Offset", DB.StorageType.Double, 10.0, Guid.Empty, DB.BuiltInParameter.ROOM_UPPER_OFFSET);
            space.AddParameter("Upper Limit", DB.StorageType.ElementId, level.Id, Guid.Empty, DB.BuiltInParameter.ROOM_UPPER_LEVEL);
            m_doc.AddElement(space, "Space " + number);
            return space;
        }

        /// <summary>
        /// A space in each loop of the level that has none.
        /// </summary>
        public ICollection<DB.ElementId> NewSpaces2(DB.Level level, DB.Phase phase, DB.View view)
            => m_doc.circuits(level).Where(c => !m_doc.m_elements.Values.OfType<Space>().Any(s => s.LevelId == level.Id && s.Location is DB.LocationPoint lp && c.contains(lp.Point)))
                .Select(c => NewSpace(level, phase, c.GetPointInside()).Id).ToList();
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public Creation.Application Create => new Creation.Application();
    }
}
