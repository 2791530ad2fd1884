// Revit's stand-in: what the clash and clearance tools read of Autodesk.Revit.DB: element solids
// (a duct's or pipe's section swept along it, else the element's box), floors, walls, roofs,
// ceilings, filled regions, insulation, fabrication parts, a link's transform, worksets (all open), view ranges, view display settings and colours.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        public WorksetId WorksetId => new WorksetId(m_props.TryGetValue("workset", out object w) ? Convert.ToInt32(w) : 0);

        /// <summary>The element's solids: a duct's, pipe's, tray's or conduit's section swept along its line, else the box of a model element.</summary>
        internal virtual IEnumerable<GeometryObject> solidGeometry()
        {
            if (this is MEPCurve mc && (Location as LocationCurve)?.Curve is Line line)
            {
                XYZ d = line.Direction, w = Math.Abs(d.Z) > 0.999 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(d).Normalize(), h = d.CrossProduct(w);
                XYZ o = line.GetEndPoint(0);
                // A round section is a 24-sided polygon, one point every 15°, so the swept solid
                // is a prism rather than the true cylinder that Revit gives.
                List<XYZ> section = mc.Diameter > 0
                    ? Enumerable.Range(0, 24).Select(i => o.Add(w.Multiply(mc.Diameter / 2 * Math.Cos(i * Math.PI / 12))).Add(h.Multiply(mc.Diameter / 2 * Math.Sin(i * Math.PI / 12)))).ToList()
                    : new List<XYZ> { o - w * (mc.Width / 2) - h * (mc.Height / 2), o + w * (mc.Width / 2) - h * (mc.Height / 2), o + w * (mc.Width / 2) + h * (mc.Height / 2), o - w * (mc.Width / 2) + h * (mc.Height / 2) };
                if (Solid.normalOf(section).GetLength() > 1e-12)
                {
                    Solid s = new Solid();
                    s.m_pieces.Add(Solid.prism(section, line.GetEndPoint(1).Subtract(o)));
                    yield return s;
                }
                yield break;
            }
            bool model = this is FamilyInstance || this is HostObject || this is DirectShape;
            BoundingBoxXYZ b = model && Category?.CategoryType == CategoryType.Model && !ViewSpecific ? get_BoundingBox(null) : null;
            if (b != null && b.Max.X > b.Min.X && b.Max.Y > b.Min.Y && b.Max.Z > b.Min.Z)
            {
                Solid s = new Solid();
                s.m_pieces.Add(Solid.prism(new List<XYZ> { b.Min, new XYZ(b.Max.X, b.Min.Y, b.Min.Z), new XYZ(b.Max.X, b.Max.Y, b.Min.Z), new XYZ(b.Min.X, b.Max.Y, b.Min.Z) }, new XYZ(0, 0, b.Max.Z - b.Min.Z)));
                yield return s;
            }
        }
    }

    public partial class HostObject : Element { }

    public partial class Floor : HostObject
    {
        public Floor() { m_category = BuiltInCategory.OST_Floors; }
    }

    public partial class RoofBase : HostObject
    {
        public RoofBase() { m_category = BuiltInCategory.OST_Roofs; }
    }

    public partial class FootPrintRoof : RoofBase { }

    public partial class Ceiling : HostObject
    {
        public Ceiling() { m_category = BuiltInCategory.OST_Ceilings; }
    }

    public enum WallFunction { Interior, Exterior, Foundation, Retaining, Soffit, CoreShaft }

    public partial class WallType : ElementType
    {
        public WallType() { m_category = BuiltInCategory.OST_Walls; }
        public WallFunction Function => m_props.TryGetValue("function", out object f) ? (WallFunction)Enum.Parse(typeof(WallFunction), f.ToString()) : WallFunction.Interior;
    }

    public partial class Wall : HostObject
    {
        public Wall() { m_category = BuiltInCategory.OST_Walls; }
        public WallType WallType => Document?.GetElement(m_typeId) as WallType;
    }

    public partial class FilledRegion : Element
    {
        public FilledRegion() { m_category = BuiltInCategory.OST_DetailComponents; }

        /// <summary>The region's outline: its box's rectangle at the box's bottom.</summary>
        public IList<CurveLoop> GetBoundaries()
        {
            BoundingBoxXYZ b = get_BoundingBox(null);
            if (b == null) return new List<CurveLoop>();
            XYZ p0 = b.Min, p1 = new XYZ(b.Max.X, b.Min.Y, b.Min.Z), p2 = new XYZ(b.Max.X, b.Max.Y, b.Min.Z), p3 = new XYZ(b.Min.X, b.Max.Y, b.Min.Z);
            return new List<CurveLoop> { CurveLoop.Create(new List<Curve> { Line.CreateBound(p0, p1), Line.CreateBound(p1, p2), Line.CreateBound(p2, p3), Line.CreateBound(p3, p0) }) };
        }
    }

    public partial class InsulationLiningBase : Element
    {
        public ElementId HostElementId => m_props.TryGetValue("host", out object h) ? new ElementId(Convert.ToInt64(h)) : ElementId.InvalidElementId;
        public double Thickness => get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS)?.AsDouble() ?? 0;

        /// <summary>Insulation of the given type and thickness on the host; the host's reference thickness is set to it.</summary>
        internal static T create<T>(T insulation, Document document, ElementId hostId, ElementId typeId, double thickness) where T : InsulationLiningBase
        {
            document.checkModifiable();
            Element host = document.GetElement(hostId) ?? throw new Exceptions.ArgumentException("The host does not exist.");
            insulation.m_typeId = typeId;
            insulation.m_props["host"] = hostId.Value;
            insulation.SetBuiltIn(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, thickness);
            insulation.Location = host.Location?.clone();
            document.addElement(insulation, document.GetElement(typeId)?.Name ?? "Insulation");
            host.SetBuiltIn(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, thickness);
            document.markModified(host);
            return insulation;
        }
    }

    public partial class MEPSystemType
    {
        internal static T create<T>(T type, Document document, MEPSystemClassification classification, string name) where T : MEPSystemType
        {
            document.checkModifiable();
            type.m_props["classification"] = classification.ToString();
            document.addElement(type, name);
            return type;
        }
    }

    public partial class ConnectorSet
    {
        public void Clear() => m_items.Clear();
    }

    public partial class Area : SpatialElement
    {
        public Area() { m_category = BuiltInCategory.OST_Areas; }
    }

    public enum ConnectorDomainType { Undefined, Hvac, Piping, Electrical, StructuralAnalytical, CableTrayConduit }

    public partial class FabricationPart : Element
    {
        private readonly ConnectorManager m_connectors;
        /// <summary>
        /// Every part gets exactly two connectors here, whatever its kind, whereas a Revit
        /// fabrication part has as many as the fitting has, such as three on a tee.
        /// </summary>
        public FabricationPart() { m_connectors = new ConnectorManager(this); m_connectors.add(); m_connectors.add(); }
        public ConnectorManager ConnectorManager => m_connectors;
        public ConnectorDomainType DomainType => m_props.TryGetValue("domain", out object d) ? (ConnectorDomainType)Enum.Parse(typeof(ConnectorDomainType), d.ToString()) : ConnectorDomainType.Undefined;
        public bool IsAStraight() => Location is LocationCurve;
    }

    public partial class RevitLinkInstance
    {
        public Transform GetTransform() => GetTotalTransform();
    }

    public partial class GeometryInstance : GeometryObject
    {
        private readonly Element m_symbol;
        private readonly Transform m_transform;
        internal GeometryInstance(Element symbol, Transform transform) { m_symbol = symbol; m_transform = transform; }
        public Transform Transform => m_transform;
        public GeometryElement SymbolGeometry => m_symbol.get_Geometry(new Options());
        /// <summary>
        /// Only solids and curves are transformed; any other geometry object comes back in the
        /// symbol's coordinates, whereas Revit's instance geometry is wholly in model coordinates.
        /// </summary>
        public GeometryElement GetInstanceGeometry()
            => new GeometryElement(m_symbol, m_symbol.get_Geometry(new Options()).Select(g => g is Solid s ? SolidUtils.CreateTransformed(s, m_transform) : g is Curve c ? c.CreateTransformed(m_transform) : g).ToList());
    }

    public partial class WorksetId
    {
        public WorksetId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public static WorksetId InvalidWorksetId => new WorksetId(-1);
        public override bool Equals(object obj) => obj is WorksetId w && w.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    public partial class Workset
    {
        internal Workset(WorksetId id) { Id = id; }
        public WorksetId Id { get; }
        public bool IsOpen => true;
    }

    public partial class WorksetTable
    {
        public Workset GetWorkset(WorksetId id) => new Workset(id);
    }

    public partial class Document
    {
        public WorksetTable GetWorksetTable() => new WorksetTable();
    }

    public partial class Transform
    {
        public bool AlmostEqual(Transform other)
            => Origin.IsAlmostEqualTo(other.Origin) && BasisX.IsAlmostEqualTo(other.BasisX) && BasisY.IsAlmostEqualTo(other.BasisY) && BasisZ.IsAlmostEqualTo(other.BasisZ);
    }

    public partial class ColorWithTransparency
    {
        public ColorWithTransparency(uint red, uint green, uint blue, uint transparency) { m_rgbt = new[] { red, green, blue, transparency }; }
        private readonly uint[] m_rgbt;
        public uint GetRed() => m_rgbt[0];
        public uint GetGreen() => m_rgbt[1];
        public uint GetBlue() => m_rgbt[2];
        public uint GetTransparency() => m_rgbt[3];
    }

    public enum PlanViewPlane { TopClipPlane, CutPlane, BottomClipPlane, UnderlayBottom, ViewDepthPlane }

    /// <summary>A plan's view range: each plane an offset from the plan's level.</summary>
    public partial class PlanViewRange
    {
        private readonly ElementId m_level;
        private readonly double m_top, m_bottom;
        internal PlanViewRange(ElementId level, double bottom, double top) { m_level = level; m_bottom = bottom; m_top = top; }
        public ElementId GetLevelId(PlanViewPlane plane) => m_level;
        /// <summary>
        /// Every plane reports the plan's level. The cut plane is a fixed 1200 mm (1200 / 304.8 ≈
        /// 3.94 ft), the top clip plane gives the top offset, and the bottom clip, underlay and
        /// view depth planes all give the bottom offset, whereas Revit keeps a level and an offset
        /// for each plane.
        /// </summary>
        public double GetOffset(PlanViewPlane plane) => plane == PlanViewPlane.TopClipPlane ? m_top : plane == PlanViewPlane.CutPlane ? 1200 / 304.8 : m_bottom;
    }

    public partial class ViewPlan
    {
        /// <summary>The range in props.viewRange ([bottom, top] offsets), else Revit's default: 0 to 2300 mm.</summary>
        public PlanViewRange GetViewRange()
        {
            List<object> r = m_props.TryGetValue("viewRange", out object v) ? (List<object>)v : null;
            return new PlanViewRange(LevelId, r == null ? 0 : Convert.ToDouble(r[0]), r == null ? 2300 / 304.8 : Convert.ToDouble(r[1]));
        }
    }

    public enum ShowHiddenLinesValues { None, ByDiscipline, All }
    public enum GraphicsStyleType { Projection, Cut }

    public partial class ViewDisplayModel
    {
        public int Transparency { get; set; }
        public bool EnableSilhouettes { get; set; }
        public ShowHiddenLinesValues ShowHiddenLines { get; set; }
        public ElementId SilhouetteEdgesGStyleId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class View
    {
        public ViewDisplayModel GetViewDisplayModel() => m_props.TryGetValue("displayModel", out object m) ? (ViewDisplayModel)m : new ViewDisplayModel();
        public void SetViewDisplayModel(ViewDisplayModel model) { Document.checkModifiable(); m_props["displayModel"] = model; Document.markModified(this); }
        /// <summary>The stand-in's views have no filters.</summary>
        public ICollection<ElementId> GetFilters() => new List<ElementId>();
        /// <summary>
        /// GetFilters is always empty here, so every call throws, as Revit does for a filter that
        /// is not applied to the view.
        /// </summary>
        public void RemoveFilter(ElementId filterId) => throw new Exceptions.ArgumentException("The filter is not applied to the view.");
    }

    public partial class View3D
    {
        public bool CanViewBeDuplicated(ViewDuplicateOption option) => option != ViewDuplicateOption.AsDependent;
    }

    public partial class Category
    {
        /// <summary>
        /// Always true in this stub, whereas Revit answers false for categories whose visibility
        /// the view cannot control.
        /// </summary>
        public bool get_AllowsVisibilityControl(View view) => true;
        public void set_Visible(View view, bool visible) => view.SetCategoryHidden(Id, !visible);
        /// <summary>The stand-in's categories have no graphics styles.</summary>
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType type) => null;
    }

    public partial class CategoryNameMap
    {
        public bool Contains(string name) => m_items.Any(c => c.Name == name);
        public Category get_Item(string name) => m_items.FirstOrDefault(c => c.Name == name);
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipeInsulationType : ElementType { }

    public partial class PipeInsulation : InsulationLiningBase
    {
        public PipeInsulation() { m_category = BuiltInCategory.OST_PipeInsulations; }
        public static PipeInsulation Create(Document document, ElementId pipeId, ElementId typeId, double thickness)
            => InsulationLiningBase.create(new PipeInsulation(), document, pipeId, typeId, thickness);
    }

    public partial class PipingSystemType
    {
        public static PipingSystemType Create(Document document, MEPSystemClassification classification, string name)
            => MEPSystemType.create(new PipingSystemType(), document, classification, name);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class DuctInsulationType : ElementType { }

    public partial class DuctInsulation : InsulationLiningBase
    {
        public DuctInsulation() { m_category = BuiltInCategory.OST_DuctInsulations; }
        public static DuctInsulation Create(Document document, ElementId ductId, ElementId typeId, double thickness)
            => InsulationLiningBase.create(new DuctInsulation(), document, ductId, typeId, thickness);
    }

    public partial class MechanicalSystemType
    {
        public static MechanicalSystemType Create(Document document, MEPSystemClassification classification, string name)
            => MEPSystemType.create(new MechanicalSystemType(), document, classification, name);
    }
}

namespace Autodesk.Revit.DB
{
    public partial class MEPCurve
    {
        /// <summary>The box of the swept section (a straight segment's), else as any element's.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            Solid s = m_props.ContainsKey("bbox") ? null : solidGeometry().OfType<Solid>().FirstOrDefault();
            return s != null ? s.GetBoundingBox() : base.get_BoundingBox(view);
        }
    }
}
