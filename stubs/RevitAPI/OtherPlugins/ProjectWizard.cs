// Revit's stand-in: what the project wizard reads and makes: base points, linked models, level
// types, grids and multi-segment grids, copies between documents, and the plain geometry (planar
// faces of boxes, meshes) that its pages look at.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The project base point or (IsShared) the survey point: `props.shared`, `props.position`,
    /// `props.sharedPosition` (feet; the shared position defaults to the position).
    /// </summary>
    public partial class BasePoint : Element
    {
        public bool IsShared => m_props.TryGetValue("shared", out object s) && (bool)s;
        public XYZ Position => point("position") ?? XYZ.Zero;
        public XYZ SharedPosition => point("sharedPosition") ?? Position;
        private XYZ point(string key) => m_props.TryGetValue(key, out object p) && p is List<object> l ? new XYZ((double)l[0], (double)l[1], (double)l[2]) : null;
    }

    /// <summary>
    /// A linked model (see ProjectTools/Links.cs); a link placed by `props.offset` (feet) has no point.
    /// </summary>
    public partial class RevitLinkInstance : Element
    {
        public RevitLinkInstance() { m_category = BuiltInCategory.OST_RvtLinks; }
    }

    public partial class LevelType : ElementType { }

    public partial class Level
    {
        /// <summary>
        /// The level's first floor plan.
        /// </summary>
        public ElementId FindAssociatedPlanViewId()
            => Document.m_elements.Values.OfType<ViewPlan>().FirstOrDefault(v => v.LevelId == Id && !v.IsTemplate && v.ViewType == ViewType.FloorPlan)?.Id ?? ElementId.InvalidElementId;
    }

    public partial class ViewPlan
    {
        /// <summary>
        /// The view's sub-discipline (`VIEW_SUB_DISCIPLINE`).
        /// </summary>
        public string GetSubDiscipline() => get_Parameter(BuiltInParameter.VIEW_SUB_DISCIPLINE)?.AsValueString() ?? "";
    }

    public partial class Grid
    {
        public Grid() { m_category = BuiltInCategory.OST_Grids; }

        /// <summary>
        /// The grid's vertical extents (`props.extents`, bottom and top, default 0 to 100 feet) over its curve.
        /// </summary>
        public Outline GetExtents()
        {
            double[] z = m_props.TryGetValue("extents", out object e) && e is List<object> l ? new[] { (double)l[0], (double)l[1] } : new[] { 0.0, 100.0 };
            XYZ a = Curve.GetEndPoint(0), b = Curve.GetEndPoint(1);
            return new Outline(new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), z[0]), new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), z[1]));
        }

        public void SetVerticalExtents(double bottom, double top)
        {
            Document.checkModifiable();
            m_props["extents"] = new List<object> { bottom, top };
            Document.markModified(this);
        }

        public static Grid Create(Document document, Line line) => create(document, line);
        public static Grid Create(Document document, Arc arc) => create(document, arc);

        private static Grid create(Document document, Curve curve)
        {
            document.checkModifiable();
            Grid grid = new Grid { Location = new LocationCurve(curve) };
            grid.m_typeId = document.m_elements.Values.OfType<ElementType>().FirstOrDefault(t => t.Category?.BuiltInCategory == BuiltInCategory.OST_Grids)?.Id ?? ElementId.InvalidElementId;
            document.addElement(grid, (document.m_elements.Values.OfType<Grid>().Count() + 1).ToString());
            return grid;
        }
    }

    /// <summary>
    /// A grid of several segments: its segments are grids (`props.grids`, their ids).
    /// </summary>
    public partial class MultiSegmentGrid : Element
    {
        public MultiSegmentGrid() { m_category = BuiltInCategory.OST_GridChains; }

        public ICollection<ElementId> GetGridIds()
            => m_props.TryGetValue("grids", out object g) && g is List<object> l ? l.Select(i => new ElementId(Convert.ToInt64(i))).ToList() : new List<ElementId>();

        /// <summary>
        /// Makes a grid a curve of the loop and the multi-segment grid of them.
        /// </summary>
        public static ElementId Create(Document document, ElementId typeId, CurveLoop curveLoop, ElementId sketchPlaneId)
        {
            List<object> ids = curveLoop.Select(c => (object)(double)(c is Arc a ? Grid.Create(document, a) : Grid.Create(document, (Line)c)).Id.Value).ToList();
            MultiSegmentGrid grid = new MultiSegmentGrid { m_typeId = typeId };
            grid.m_props["grids"] = ids;
            document.addElement(grid, "Grid " + (document.m_elements.Values.OfType<MultiSegmentGrid>().Count() + 1));
            return grid.Id;
        }
    }

    public enum DuplicateTypeAction { Abort, UseDestinationTypes }
    public partial class DuplicateTypeNamesHandlerArgs { }
    public interface IDuplicateTypeNamesHandler { DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args); }

    public partial class CopyPasteOptions
    {
        internal IDuplicateTypeNamesHandler m_handler;
        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => m_handler = handler;
    }

    /// <summary>
    /// Copies of elements, moved by the transform; a copy into another document takes the type of the
    /// same name there (the handler's UseDestinationTypes), else none.
    /// </summary>
    public static partial class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElements(Document source, ICollection<ElementId> ids, Document destination, Transform transform, CopyPasteOptions options)
        {
            destination.checkModifiable();
            List<ElementId> copies = new List<ElementId>();
            foreach (ElementId id in ids)
            {
                Element e = source.GetElement(id);
                Element copy = (Element)Activator.CreateInstance(e.GetType(), true);
                copy.m_category = e.m_category;
                copy.m_props = new Dictionary<string, object>(e.m_props);
                foreach (Parameter p in e.m_params) copy.AddParameter(p.Definition.Name, p.StorageType, p.m_value, p.GUID, ((InternalDefinition)p.Definition).BuiltInParameter);
                copy.Location = e.Location?.clone();
                if (transform != null && copy.Location is LocationPoint lp) lp.moveBy(transform.OfPoint(lp.Point) - lp.Point);
                if (transform != null && copy.Location is LocationCurve lc) lc.setQuiet(lc.Curve.CreateTransformed(transform));
                if (copy is Level level && transform != null) level.m_props["elevation"] = level.Elevation + transform.Origin.Z;
                Element type = source.GetElement(e.GetTypeId());
                copy.m_typeId = source == destination ? e.GetTypeId() : destination.m_elements.Values.OfType<ElementType>().FirstOrDefault(t => t.Name == type?.Name && t.GetType() == type?.GetType())?.Id ?? ElementId.InvalidElementId;
                copy.LevelId = source == destination ? e.LevelId : ElementId.InvalidElementId;
                destination.addElement(copy, e.Name);
                copies.Add(copy.Id);
            }
            return copies;
        }

        public static ICollection<ElementId> CopyElement(Document document, ElementId id, XYZ translation)
            => CopyElements(document, new List<ElementId> { id }, document, Transform.CreateTranslation(translation), new CopyPasteOptions());

        public static void MoveElements(Document document, ICollection<ElementId> ids, XYZ translation)
        {
            foreach (ElementId id in ids) document.GetElement(id).Location?.Move(translation);
        }
    }

    public partial class IntersectionResult
    {
        internal UV m_uv;
    }

    public enum DistributionOfNormals { AtEachPoint, OnePerFace, OnEachFacet }

    public partial class MeshTriangle
    {
        private readonly XYZ[] m_vertices;
        internal MeshTriangle(XYZ a, XYZ b, XYZ c) { m_vertices = new[] { a, b, c }; }
        public XYZ get_Vertex(int index) => m_vertices[index];
    }

    /// <summary>
    /// A triangle mesh, a normal each facet.
    /// </summary>
    public partial class Mesh : GeometryObject
    {
        private readonly List<MeshTriangle> m_triangles;
        internal Mesh(List<MeshTriangle> triangles) { m_triangles = triangles; }
        public DistributionOfNormals DistributionOfNormals => DistributionOfNormals.OnEachFacet;
        public int NumTriangles => m_triangles.Count;
        public MeshTriangle get_Triangle(int index) => m_triangles[index];
        public XYZ GetNormal(int index)
        {
            MeshTriangle t = m_triangles[index];
            return (t.get_Vertex(1) - t.get_Vertex(0)).CrossProduct(t.get_Vertex(2) - t.get_Vertex(0)).Normalize();
        }
    }

}

namespace Autodesk.Revit.DB
{
    public abstract partial class Curve
    {
        /// <summary>
        /// The curve run the other way.
        /// </summary>
        public Curve CreateReversed() => this is Arc ? (Curve)Arc.Create(GetEndPoint(1), GetEndPoint(0), Evaluate(0.5, true)) : Line.CreateBound(GetEndPoint(1), GetEndPoint(0));
    }
}
