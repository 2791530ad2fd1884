// Revit's stand-in: the element classes of Autodesk.Revit.DB that BelviLix reads and makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ProjectInfo : Element
    {
        public ProjectInfo() { m_category = BuiltInCategory.OST_ProjectInformation; }
        public string Number => get_Parameter(BuiltInParameter.PROJECT_NUMBER)?.AsString() ?? "";
    }

    public partial class Level : Element
    {
        public Level() { m_category = BuiltInCategory.OST_Levels; }
        public double Elevation
        {
            get => m_props.TryGetValue("elevation", out object e) ? Convert.ToDouble(e) : 0.0;
            set { Document?.checkModifiable(); m_props["elevation"] = value; Document?.markModified(this); }
        }
        /// <summary>
        /// Equals Elevation here, while Revit measures ProjectElevation from the project base
        /// point, so the two can differ.
        /// </summary>
        public double ProjectElevation => Elevation;
        public static Level Create(Document document, double elevation)
        {
            document.checkModifiable();
            Level level = new Level();
            level.m_props["elevation"] = elevation;
            document.addElement(level, "Level " + (document.m_elements.Values.OfType<Level>().Count() + 1));
            return level;
        }
    }

    public partial class Phase : Element { }
    public partial class PhaseArray : IEnumerable<Phase>
    {
        private readonly List<Phase> m_items;
        internal PhaseArray(IEnumerable<Phase> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public Phase get_Item(int index) => m_items[index];
        public IEnumerator<Phase> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class View : Element
    {
        internal HashSet<long> m_hidden => (HashSet<long>)(m_props.TryGetValue("hidden", out object h) ? h : m_props["hidden"] = new HashSet<long>());
        internal HashSet<long> HiddenCategories => (HashSet<long>)(m_props.TryGetValue("hiddenCategories", out object h) ? h : m_props["hiddenCategories"] = new HashSet<long>());
        public View() { m_category = BuiltInCategory.OST_Views; }
        public ViewType ViewType
        {
            get => m_props.TryGetValue("viewType", out object v) ? (ViewType)v : ViewType.FloorPlan;
            internal set => m_props["viewType"] = value;
        }
        public bool IsTemplate => m_props.TryGetValue("template", out object t) && (bool)t;
        /// <summary>
        /// ViewTemplateId, Scale, DetailLevel, DisplayStyle and the crop settings below change here
        /// without an open transaction, unlike Revit, which throws outside one.
        /// </summary>
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public Level GenLevel => Document?.GetElement(LevelId) as Level;
        public int Scale { get; set; } = 100;
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.Wireframe;
        public bool CanBePrinted => true;
        public bool CropBoxActive { get; set; }
        public BoundingBoxXYZ CropBox { get; set; }
        public XYZ ViewDirection => ViewType == ViewType.ThreeD ? new XYZ(-1, 1, -1).Normalize() : -XYZ.BasisZ;
        public XYZ UpDirection => ViewType == ViewType.ThreeD ? new XYZ(1, -1, 2).Normalize() : XYZ.BasisY;
        public XYZ RightDirection => UpDirection.CrossProduct(ViewDirection.Negate()).Normalize();
        public XYZ Origin => XYZ.Zero;
        public SketchPlane SketchPlane { get; set; }
        public bool IsAssemblyView => false;

        public void HideElements(ICollection<ElementId> ids)
        {
            Document.checkModifiable();
            foreach (ElementId id in ids) m_hidden.Add(id.Value);
            Document.markModified(this);
        }
        public void UnhideElements(ICollection<ElementId> ids)
        {
            Document.checkModifiable();
            foreach (ElementId id in ids) m_hidden.Remove(id.Value);
            Document.markModified(this);
        }
        public bool GetCategoryHidden(ElementId categoryId) => HiddenCategories.Contains(categoryId.Value);
        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            Document.checkModifiable();
            if (hide) HiddenCategories.Add(categoryId.Value); else HiddenCategories.Remove(categoryId.Value);
            Document.markModified(this);
        }
        /// <summary>
        /// Always true here, while Revit returns false for categories that a view cannot hide.
        /// </summary>
        public bool CanCategoryBeHidden(ElementId categoryId) => true;
        public ElementId Duplicate(ViewDuplicateOption option)
        {
            Document.checkModifiable();
            View copy = (View)Activator.CreateInstance(GetType(), true);
            copy.m_props = new Dictionary<string, object>(m_props) { ["hidden"] = new HashSet<long>(m_hidden) };
            copy.LevelId = LevelId;
            copy.m_typeId = m_typeId;
            // A dependent duplicate belongs to this view.
            if (option == ViewDuplicateOption.AsDependent) copy.m_props["primary"] = Id.Value;
            Document.addElement(copy, Name + " Copy 1");
            return copy.Id;
        }
        internal override object captureState()
            => new object[] { base.captureState(), new HashSet<long>(m_hidden), new HashSet<long>(HiddenCategories) };
        internal override void restoreState(object state)
        {
            object[] s = (object[])state;
            base.restoreState(s[0]);
            m_props["hidden"] = s[1]; m_props["hiddenCategories"] = s[2];
        }
    }

    public enum ViewDuplicateOption { Duplicate, WithDetailing, AsDependent }

    public partial class ViewPlan : View
    {
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            document.checkModifiable();
            ViewFamilyType type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            ViewPlan view = new ViewPlan { ViewType = type?.ViewFamily == ViewFamily.CeilingPlan ? ViewType.CeilingPlan : ViewType.FloorPlan };
            view.LevelId = levelId;
            view.m_typeId = viewFamilyTypeId;
            document.addElement(view, document.GetElement(levelId)?.Name ?? "Plan");
            return view;
        }
    }

    public partial class ViewSection : View
    {
        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            document.checkModifiable();
            ViewSection view = new ViewSection { ViewType = ViewType.Section, CropBox = sectionBox };
            view.m_typeId = viewFamilyTypeId;
            document.addElement(view, "Section " + document.m_elements.Values.OfType<ViewSection>().Count());
            return view;
        }
    }

    public partial class ViewDrafting : View
    {
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId)
        {
            document.checkModifiable();
            ViewDrafting view = new ViewDrafting { ViewType = ViewType.DraftingView };
            view.m_typeId = viewFamilyTypeId;
            document.addElement(view, "Drafting View " + (document.m_elements.Values.OfType<ViewDrafting>().Count() + 1));
            return view;
        }
    }

    public partial class View3D : View
    {
        public View3D() { ViewType = ViewType.ThreeD; }
        public bool IsPerspective => false;
        public bool IsLocked => false;
        public bool IsSectionBoxActive
        {
            get => m_props.TryGetValue("sectionBoxActive", out object a) && (bool)a;
            set { Document.checkModifiable(); m_props["sectionBoxActive"] = value; Document.markModified(this); }
        }
        public BoundingBoxXYZ GetSectionBox()
            => m_props.TryGetValue("sectionBox", out object b) && b is XYZ[] mm ? new BoundingBoxXYZ { Min = mm[0], Max = mm[1], Enabled = IsSectionBoxActive } : new BoundingBoxXYZ { Min = new XYZ(-100, -100, -100), Max = new XYZ(100, 100, 100), Enabled = false };
        public void SetSectionBox(BoundingBoxXYZ box)
        {
            Document.checkModifiable();
            if (box.Max.X <= box.Min.X || box.Max.Y <= box.Min.Y || box.Max.Z <= box.Min.Z)
                throw new Exceptions.ArgumentException("The section box is empty.");
            XYZ a = box.Transform.OfPoint(box.Min), b = box.Transform.OfPoint(box.Max);
            // Only the axis-aligned bounds of the transformed corners are kept, so a rotated box
            // comes back unrotated with the default transform, unlike Revit, which keeps the box's
            // transform.
            m_props["sectionBox"] = new[] { new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)), new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)) };
            m_props["sectionBoxActive"] = true;
            Document.markModified(this);
        }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            document.checkModifiable();
            View3D view = new View3D();
            view.m_typeId = viewFamilyTypeId;
            document.addElement(view, "{3D} " + (document.m_elements.Values.OfType<View3D>().Count() + 1));
            return view;
        }
    }

    public partial class ViewSheet : View { public string SheetNumber => get_Parameter(BuiltInParameter.SHEET_NUMBER)?.AsString() ?? ""; }

    public partial class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily
        {
            get => m_props.TryGetValue("viewFamily", out object v) ? (ViewFamily)v : ViewFamily.FloorPlan;
            internal set => m_props["viewFamily"] = value;
        }
    }

    public partial class SketchPlane : Element
    {
        public Plane GetPlane() => m_props.TryGetValue("plane", out object p) ? (Plane)p : Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
        public static SketchPlane Create(Document document, Plane plane)
        {
            document.checkModifiable();
            SketchPlane sp = new SketchPlane();
            sp.m_props["plane"] = plane;
            document.addElement(sp, "Sketch Plane");
            return sp;
        }
    }

    public partial class Family : Element
    {
        public Category FamilyCategory => Category.Get(m_category);
        public bool IsEditable => true;
        public bool IsInPlace => false;
        public ISet<ElementId> GetFamilySymbolIds()
            => new HashSet<ElementId>(Document.m_elements.Values.OfType<FamilySymbol>().Where(s => s.m_props.TryGetValue("family", out object f) && (long)f == Id.Value).Select(s => s.Id));
    }

    public partial class FamilySymbol : ElementType
    {
        public Family Family => m_props.TryGetValue("family", out object f) ? Document.GetElement(new ElementId((long)f)) as Family : null;
        public new string FamilyName => Family?.Name ?? base.FamilyName;
        public bool IsActive { get; private set; } = true;
        public void Activate() { Document.checkModifiable(); IsActive = true; }
    }

    public partial class FamilyInstance : Element
    {
        internal ConnectorManager m_connectors;
        public FamilySymbol Symbol => Document?.GetElement(m_typeId) as FamilySymbol;
        public Element Host => m_props.TryGetValue("host", out object h) ? Document.GetElement(new ElementId((long)h)) : null;
        public Element SuperComponent => m_props.TryGetValue("superComponent", out object h) ? Document.GetElement(new ElementId((long)h)) : null;
        public XYZ FacingOrientation => Transform.CreateRotation(XYZ.BasisZ, (Location as LocationPoint)?.Rotation ?? 0).OfVector(XYZ.BasisY);
        public XYZ HandOrientation => Transform.CreateRotation(XYZ.BasisZ, (Location as LocationPoint)?.Rotation ?? 0).OfVector(XYZ.BasisX);
        /// <summary>
        /// Never flipped or mirrored here, whatever was done to the instance, while Revit reports
        /// the instance's actual state.
        /// </summary>
        public bool FacingFlipped => false;
        public bool HandFlipped => false;
        public bool Mirrored => false;
        // Fittings and accessories are mechanical fittings; other MEP families, equipment and devices, mechanical equipment.
        public MEPModel MEPModel => m_connectors == null ? null
            : new[] { BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_ConduitFitting,
                BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_PipeAccessory }.Contains(m_category == BuiltInCategory.INVALID ? Symbol?.m_category ?? m_category : m_category)
                || Symbol?.m_props.ContainsKey("partType") == true ? new MechanicalFitting(this) : (MEPModel)new Mechanical.MechanicalEquipment(this);
        /// <summary>
        /// Both always null, unlike Revit, which gives the room or space that holds the instance.
        /// </summary>
        public Architecture.Room Room => null;
        public Mechanical.Space Space => null;
        public ICollection<ElementId> GetSubComponentIds()
            => Document.m_elements.Values.Where(e => e.m_props.TryGetValue("superComponent", out object s) && (long)s == Id.Value).Select(e => e.Id).ToList();
        public Transform GetTransform()
        {
            Transform t = Transform.CreateRotation(XYZ.BasisZ, (Location as LocationPoint)?.Rotation ?? 0);
            t.Origin = (Location as LocationPoint)?.Point ?? XYZ.Zero;
            return t;
        }
        public override Category Category => m_category != BuiltInCategory.INVALID ? base.Category : Symbol?.Category;
        internal void disconnectAll() { if (m_connectors != null) foreach (Connector c in m_connectors.Connectors) c.disconnectAll(); }
        internal override object captureState() => new object[] { base.captureState(), m_connectors?.captureLinks() };
        internal override void restoreState(object state)
        {
            object[] s = (object[])state;
            base.restoreState(s[0]);
            m_connectors?.restoreLinks(s[1]);
        }
    }

    public partial class AnnotationSymbol : FamilyInstance { }
    public partial class Grid : Element
    {
        public Curve Curve => (Location as LocationCurve)?.Curve ?? (m_props.TryGetValue("curve", out object c) ? (Curve)c : null);
    }
    public partial class CurveElement : Element
    {
        public Curve GeometryCurve => (Location as LocationCurve)?.Curve;
        /// <summary>
        /// Both always null, unlike Revit, which gives the curve's sketch plane and line style.
        /// </summary>
        public SketchPlane SketchPlane => null;
        public LineStyleElement LineStyle => null;
    }
    public partial class DetailCurve : CurveElement { }
    public partial class DetailLine : DetailCurve { }
    public partial class ModelCurve : CurveElement { }
    public partial class LineStyleElement : Element { }
    public partial class GraphicsStyle : Element { public Category GraphicsStyleCategory => Category; }

    public enum ReferenceType { None, Surface, Linear, Instance, Foreign, Mesh, LinkedElement, Cut }
    public partial class Reference
    {
        public Reference(Element element) { ElementId = element.Id; Document = element.Document; UniqueId = element.UniqueId; }
        internal Document Document { get; }
        public ElementId ElementId { get; }
        public ElementId LinkedElementId => ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; internal set; }
        public ReferenceType ElementReferenceType => ReferenceType.Instance;
        public string UniqueId { get; }
        public string ConvertToStableRepresentation(Document document) => UniqueId;
        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            Element e = document.GetElement(representation);
            return e == null ? null : new Reference(e);
        }
    }
}
namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : SpatialElement { }
}
namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space : SpatialElement { }
}
namespace Autodesk.Revit.DB
{
    public partial class SpatialElement : Element
    {
        public string Number => get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? "";
        public Level Level => Document?.GetElement(LevelId) as Level;
        public double Area => m_props.TryGetValue("area", out object a) ? System.Convert.ToDouble(a) : 0.0;
    }
}
