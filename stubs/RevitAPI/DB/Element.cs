// Revit's stand-in: element ids, elements, parameters and categories of Autodesk.Revit.DB, held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        public ElementId(int id) { Value = id; }
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory category) { Value = (long)category; }
        public ElementId(BuiltInParameter parameter) { Value = (long)parameter; }
        public long Value { get; }
        public int IntegerValue => (int)Value;
        public static ElementId InvalidElementId => new ElementId(-1);
        public int Compare(ElementId other) => Value.CompareTo(other.Value);
        public int CompareTo(ElementId other) => Value.CompareTo(other?.Value ?? long.MinValue);
        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => obj is ElementId id && id.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public static bool operator <(ElementId a, ElementId b) => a.Value < b.Value;
        public static bool operator >(ElementId a, ElementId b) => a.Value > b.Value;
        public override string ToString() => Value.ToString();
    }

    public partial class Category
    {
        internal Category(BuiltInCategory bic, string name) { BuiltInCategory = bic; Name = name; Id = new ElementId(bic); }
        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }
        /// <summary>
        /// The type is worked out from the enum value and the ending of the name, not stored for
        /// each category as it is in Revit.
        /// </summary>
        public CategoryType CategoryType => BuiltInCategory == BuiltInCategory.OST_Lines || Name.EndsWith("Tags") ? CategoryType.Annotation : CategoryType.Model;
        /// <summary>
        /// Always true here, while Revit returns false for categories that refuse bound parameters.
        /// </summary>
        public bool AllowsBoundParameters => true;
        public Category Parent => null;
        /// <summary>
        /// Always an empty map, and Parent above is always null, so no category has subcategories
        /// here, unlike Revit, where many categories list theirs.
        /// </summary>
        public CategoryNameMap SubCategories => new CategoryNameMap();
        public bool IsValidObject => true;
        public bool get_Visible(View view) => view == null || !view.HiddenCategories.Contains(Id.Value);
        public static Category GetCategory(Document document, BuiltInCategory bic) => Get(bic);
        public static Category GetCategory(Document document, ElementId id) => Enum.IsDefined(typeof(BuiltInCategory), (int)id.Value) ? Get((BuiltInCategory)(int)id.Value) : null;
        private static readonly Dictionary<BuiltInCategory, Category> sm_all = new Dictionary<BuiltInCategory, Category>();
        internal static Category Get(BuiltInCategory bic)
        {
            if (bic == BuiltInCategory.INVALID) return null;
            if (!sm_all.TryGetValue(bic, out Category c))
            {
                string name = bic.ToString().Substring(4);
                // OST_DuctCurves reads "Ducts" in Revit; the stand-in names the plain categories by their enum text.
                switch (bic)
                {
                    case BuiltInCategory.OST_DuctCurves: name = "Ducts"; break;
                    case BuiltInCategory.OST_PipeCurves: name = "Pipes"; break;
                    case BuiltInCategory.OST_DuctFitting: name = "Duct Fittings"; break;
                    case BuiltInCategory.OST_PipeFitting: name = "Pipe Fittings"; break;
                    case BuiltInCategory.OST_DuctTerminal: name = "Air Terminals"; break;
                    case BuiltInCategory.OST_ProjectInformation: name = "Project Information"; break;
                }
                sm_all[bic] = c = new Category(bic, name);
            }
            return c;
        }
        internal static IEnumerable<Category> All => Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(b => b != BuiltInCategory.INVALID).Select(Get);
    }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public partial class CategoryNameMap : IEnumerable<Category>
    {
        private readonly List<Category> m_items = new List<Category>();
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public IEnumerator<Category> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal void Add(Category c) => m_items.Add(c);
    }

    public partial class Categories : IEnumerable<Category>
    {
        public Category get_Item(BuiltInCategory bic) => Category.Get(bic);
        public Category get_Item(string name) => Category.All.FirstOrDefault(c => c.Name == name);
        public int Size => Category.All.Count();
        public IEnumerator<Category> GetEnumerator() => Category.All.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public abstract partial class Definition
    {
        public string Name { get; internal set; }
        public virtual ForgeTypeId GetDataType() => new ForgeTypeId("");
    }

    public partial class InternalDefinition : Definition
    {
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;
        public bool VariesAcrossGroups => false;
        public ElementId Id { get; internal set; }
    }

    public partial class Parameter
    {
        internal object m_value;
        internal Parameter(Element owner, InternalDefinition definition, StorageType storage, Guid guid, object value)
        {
            Element = owner; m_definition = definition; StorageType = storage; GUID = guid; m_value = value;
        }
        private readonly InternalDefinition m_definition;
        public Definition Definition => m_definition;
        public Element Element { get; }
        public StorageType StorageType { get; }
        public Guid GUID { get; }
        public bool IsShared => GUID != Guid.Empty;
        public bool IsReadOnly { get; internal set; }
        public bool UserModifiable => !IsReadOnly;
        public bool HasValue => m_value != null;
        public ElementId Id => m_definition.Id;
        public bool IsValidObject => true;
        public double AsDouble() => m_value is double d ? d : m_value is int i ? i : 0.0;
        public int AsInteger() => m_value is int i ? i : m_value is double d ? (int)Math.Round(d) : 0;
        public string AsString() => StorageType == StorageType.String ? (string)m_value : null;
        public ElementId AsElementId() => m_value as ElementId ?? ElementId.InvalidElementId;
        public string AsValueString()
        {
            switch (StorageType)
            {
                // Formats the raw internal number with up to three decimals and no unit, unlike
                // Revit, which formats the value in the document's display units.
                case StorageType.Double: return AsDouble().ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString();
                case StorageType.ElementId: return Element?.Document?.GetElement(AsElementId())?.Name;
                default: return AsString();
            }
        }
        public bool Set(double value) => store(StorageType.Double, value);
        public bool Set(int value) => StorageType == StorageType.Double ? store(StorageType.Double, (double)value) : store(StorageType.Integer, value);
        public bool Set(string value) => store(StorageType.String, value);
        public bool Set(ElementId value) => store(StorageType.ElementId, value);
        public bool SetValueString(string text)
        {
            if (StorageType == StorageType.Double && double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return Set(d);
            if (StorageType == StorageType.Integer && int.TryParse(text, out int i)) return Set(i);
            if (StorageType == StorageType.String) return Set(text);
            return false;
        }
        private bool store(StorageType type, object value)
        {
            if (IsReadOnly) throw new Exceptions.InvalidOperationException("The parameter is read-only.");
            if (type != StorageType) throw new Exceptions.InvalidOperationException("The parameter's storage type is " + StorageType + ".");
            Element?.Document?.checkModifiable();
            m_value = value;
            // A duct's or pipe's end connectors take its new size.
            if (Element is MEPCurve curve && MEPCurveFactory.s_sizes.Contains(m_definition.BuiltInParameter)) curve.placeEndConnectors();
            Element?.Document?.markModified(Element);
            return true;
        }
    }

    public partial class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> m_items;
        internal ParameterSet(IEnumerable<Parameter> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public IEnumerator<Parameter> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An element of the stand-in's in-memory document.</summary>
    public partial class Element : IDisposable
    {
        internal readonly List<Parameter> m_params = new List<Parameter>();
        // Further state of a subclass (a view's section box, a family's category ...), rolled back with the rest.
        internal Dictionary<string, object> m_props = new Dictionary<string, object>();
        internal BuiltInCategory m_category = BuiltInCategory.INVALID;
        internal ElementId m_typeId = ElementId.InvalidElementId;
        private string m_name = "";
        protected internal Element() { }

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public virtual string Name
        {
            get => m_name;
            set { Document?.checkModifiable(); m_name = value; Document?.markModified(this); }
        }
        internal void setNameQuiet(string name) => m_name = name;
        public virtual Category Category => Category.Get(m_category);
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        /// <summary>
        /// Setting Pinned here needs no open transaction and marks nothing modified, unlike Revit,
        /// which throws when the element changes outside a transaction.
        /// </summary>
        public bool Pinned { get; set; }
        public bool IsValidObject => Document != null && Document.m_elements.ContainsKey(Id.Value);
        public ElementId GroupId => Document?.groupIdOf(this) ?? ElementId.InvalidElementId;
        /// <summary>
        /// Always invalid here, so no element is reported as a member of an assembly.
        /// </summary>
        public ElementId AssemblyInstanceId => ElementId.InvalidElementId;
        public ParameterSet Parameters => new ParameterSet(m_params);
        public IList<Parameter> GetOrderedParameters() => m_params.ToList();
        public ElementId GetTypeId() => m_typeId;
        public virtual void ChangeTypeId(ElementId typeId)
        {
            Document?.checkModifiable();
            m_typeId = typeId;
            Document?.markModified(this);
        }
        public bool CanHaveTypeAssigned() => !(this is ElementType);
        public Parameter get_Parameter(BuiltInParameter bip)
        {
            Parameter p = m_params.FirstOrDefault(x => ((InternalDefinition)x.Definition).BuiltInParameter == bip);
            if (p != null || Document == null) return p;
            // Parameters that Revit derives from the element itself.
            switch (bip)
            {
                // Each call builds a new read-only parameter, so setting the type through it
                // throws here, while Revit lets ELEM_TYPE_PARAM change the element's type.
                case BuiltInParameter.ELEM_TYPE_PARAM: case BuiltInParameter.SYMBOL_ID_PARAM: return derived(bip, StorageType.ElementId, m_typeId);
                case BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM: return derived(bip, StorageType.ElementId, m_typeId);
                case BuiltInParameter.ELEM_CATEGORY_PARAM: return derived(bip, StorageType.ElementId, Category?.Id ?? ElementId.InvalidElementId);
                case BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM: case BuiltInParameter.FAMILY_LEVEL_PARAM:
                case BuiltInParameter.RBS_START_LEVEL_PARAM: case BuiltInParameter.PLAN_VIEW_LEVEL:
                    return LevelId == ElementId.InvalidElementId ? null : derived(bip, StorageType.ElementId, LevelId);
                case BuiltInParameter.ALL_MODEL_TYPE_NAME: case BuiltInParameter.SYMBOL_NAME_PARAM:
                    return derived(bip, StorageType.String, this is ElementType ? Name : Document.GetElement(m_typeId)?.Name);
                case BuiltInParameter.VIEW_NAME: return this is View ? derived(bip, StorageType.String, Name) : null;
                case BuiltInParameter.CURVE_ELEM_LENGTH: return (Location as LocationCurve)?.Curve is Curve c ? derived(bip, StorageType.Double, c.Length) : null;
                // A view on no sheet has no sheet number (the stand-in places no views on sheets).
                case BuiltInParameter.VIEWER_SHEET_NUMBER: return this is View ? derived(bip, StorageType.String, "") : null;
                // Text that Revit gives each model element (Mark) and family type (Export Type to IFC As), empty until set; kept once read.
                case BuiltInParameter.ALL_MODEL_MARK:
                    return !ViewSpecific && (this is FamilyInstance || this is MEPCurve || this is HostObject) ? SetBuiltIn(bip, "") : null;
                case BuiltInParameter.IFC_EXPORT_ELEMENT_TYPE_AS: return this is FamilySymbol || this is MEPCurveType ? SetBuiltIn(bip, "") : null;
            }
            return standardParameter(bip);
        }
        private Parameter derived(BuiltInParameter bip, StorageType type, object value)
            => new Parameter(this, new InternalDefinition { Name = bip.ToString(), BuiltInParameter = bip, Id = new ElementId(bip) }, type, Guid.Empty, value) { IsReadOnly = true };
        public Parameter get_Parameter(Guid guid) => m_params.FirstOrDefault(x => x.GUID == guid);
        /// <summary>
        /// Also matches any parameter whose definition has the same name, and the first match in
        /// insertion order wins, where Revit matches the definition itself.
        /// </summary>
        public Parameter get_Parameter(Definition definition) => m_params.FirstOrDefault(x => x.Definition == definition || x.Definition.Name == definition?.Name);
        public Parameter LookupParameter(string name) => m_params.FirstOrDefault(x => x.Definition.Name == name);
        public IList<Parameter> GetParameters(string name) => m_params.Where(x => x.Definition.Name == name).ToList();

        /// <summary>Adds a parameter to the element, as binding a project or shared parameter to its category does.</summary>
        public Parameter AddParameter(string name, StorageType type, object value, Guid guid = default, BuiltInParameter bip = BuiltInParameter.INVALID)
        {
            Parameter p = new Parameter(this, new InternalDefinition { Name = name, BuiltInParameter = bip, Id = bip == BuiltInParameter.INVALID ? new ElementId(-1) : new ElementId(bip) }, type, guid, value);
            m_params.Add(p);
            return p;
        }
        public Parameter SetBuiltIn(BuiltInParameter bip, object value)
        {
            Parameter p = m_params.FirstOrDefault(x => ((InternalDefinition)x.Definition).BuiltInParameter == bip);
            if (p == null) return AddParameter(bip.ToString(), storageOf(value), value, Guid.Empty, bip);
            p.m_value = value;
            return p;
        }
        internal static StorageType storageOf(object value)
            => value is double ? StorageType.Double : value is int ? StorageType.Integer : value is ElementId ? StorageType.ElementId : StorageType.String;

        /// <summary>
        /// Without a stored "bbox" entry, the box is the location point or curve points padded by
        /// half the larger of a duct's width and a pipe's diameter, or by 0.5 for other elements.
        /// For example, a pipe of diameter 0.5 along x from 0 to 10 gives (-0.25,-0.25,-0.25) to
        /// (10.25,0.25,0.25). The view is ignored, unlike Revit, which bounds the element's
        /// geometry.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (m_props.TryGetValue("bbox", out object box) && box is XYZ[] mm) return new BoundingBoxXYZ { Min = mm[0], Max = mm[1] };
            List<XYZ> points = new List<XYZ>();
            if (Location is LocationPoint lp) points.Add(lp.Point);
            if (Location is LocationCurve lc) points.AddRange(lc.Curve.Tessellate());
            if (points.Count == 0) return null;
            double r = this is MEPCurve mc ? Math.Max(mc.Width, mc.Diameter) / 2 : 0.5;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X) - r, points.Min(p => p.Y) - r, points.Min(p => p.Z) - r),
                Max = new XYZ(points.Max(p => p.X) + r, points.Max(p => p.Y) + r, points.Max(p => p.Z) + r)
            };
        }
        public bool IsHidden(View view) => view != null && view.m_hidden.Contains(Id.Value);
        public virtual bool CanBeHidden(View view) => !(this is ElementType) && !(this is View);
        public ICollection<ElementId> GetDependentElements(ElementFilter filter)
            => Document.m_elements.Values.Where(e => e.OwnerViewId == Id || e.m_props.TryGetValue("host", out object h) && h is long l && l == Id.Value)
                .Where(e => filter == null || filter.PassesFilter(e)).Select(e => e.Id).ToList();
        public GeometryElement get_Geometry(Options options) => new GeometryElement(this);
        public virtual void Dispose() { }
        public override string ToString() => $"{GetType().Name} {Id} \"{Name}\"";

        internal virtual object captureState()
            => new object[] { m_name, m_typeId, LevelId, Location?.clone(), m_params.Select(p => p.m_value).ToArray(), new Dictionary<string, object>(m_props), Pinned, m_params.ToList() };
        internal virtual void restoreState(object state)
        {
            object[] s = (object[])state;
            m_name = (string)s[0]; m_typeId = (ElementId)s[1]; LevelId = (ElementId)s[2]; Location = (Location)s[3];
            if (Location != null) Location.Owner = this;
            object[] values = (object[])s[4];
            // Parameters added inside the transaction are dropped again, removed ones come back.
            m_params.Clear();
            m_params.AddRange((List<Parameter>)s[7]);
            for (int i = 0; i < values.Length; i++) m_params[i].m_value = values[i];
            m_props = (Dictionary<string, object>)s[5]; Pinned = (bool)s[6];
        }
    }

    public partial class ElementType : Element
    {
        public string FamilyName => m_props.TryGetValue("familyName", out object f) ? (string)f : GetType().Name;
        public bool CanBeDeleted => true;
        public virtual ElementType Duplicate(string name)
        {
            Document.checkModifiable();
            ElementType copy = (ElementType)Activator.CreateInstance(GetType(), true);
            copy.m_category = m_category;
            copy.m_props = new Dictionary<string, object>(m_props);
            foreach (Parameter p in m_params) copy.AddParameter(p.Definition.Name, p.StorageType, p.m_value, p.GUID, ((InternalDefinition)p.Definition).BuiltInParameter);
            Document.addElement(copy, name);
            return copy;
        }
    }

    public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly Element m_owner;
        private readonly IEnumerable<GeometryObject> m_items;
        internal GeometryElement(Element owner) { m_owner = owner; }
        internal GeometryElement(Element owner, IEnumerable<GeometryObject> items) { m_owner = owner; m_items = items; }
        public IEnumerator<GeometryObject> GetEnumerator()
        {
            if (m_items != null) { foreach (GeometryObject g in m_items) yield return g; yield break; }
            if (m_owner.Location is LocationCurve lc) yield return lc.Curve;
            foreach (GeometryObject g in m_owner.solidGeometry()) yield return g;
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public BoundingBoxXYZ GetBoundingBox() => m_owner.get_BoundingBox(null);
    }

    public partial class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
        public View View { get; set; }
    }

    public abstract partial class Location
    {
        internal Element Owner { get; set; }
        internal abstract Location clone();
        public virtual bool Move(XYZ translation)
        {
            Owner?.Document?.checkModifiable();
            moveBy(translation);
            Owner?.Document?.markModified(Owner);
            return true;
        }
        internal abstract void moveBy(XYZ translation);
        /// <summary>
        /// LocationCurve does not override this, so rotating any curve-located element returns
        /// false and leaves it in place, unlike Revit, which rotates the curve.
        /// </summary>
        public virtual bool Rotate(Line axis, double angle) => false;
    }

    public partial class LocationPoint : Location
    {
        private XYZ m_point;
        public LocationPoint() { }
        internal LocationPoint(XYZ point) { m_point = point; }
        public XYZ Point
        {
            get => m_point;
            set { Owner?.Document?.checkModifiable(); m_point = value; Owner?.Document?.markModified(Owner); }
        }
        public double Rotation { get; internal set; }
        internal override Location clone() => new LocationPoint(m_point) { Rotation = Rotation };
        internal override void moveBy(XYZ t) { m_point = m_point.Add(t); }
        public override bool Rotate(Line axis, double angle)
        {
            Owner?.Document?.checkModifiable();
            Transform rotation = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            m_point = rotation.OfPoint(m_point);
            Rotation += angle;
            // An instance's connectors turn with it.
            if (Owner is FamilyInstance instance && instance.m_connectors != null)
                foreach (Connector connector in instance.m_connectors.m_items) { connector.Origin = rotation.OfPoint(connector.Origin); connector.m_direction = rotation.OfVector(connector.m_direction); }
            Owner?.Document?.markModified(Owner);
            return true;
        }
    }

    public partial class LocationCurve : Location
    {
        private Curve m_curve;
        internal LocationCurve(Curve curve) { m_curve = curve; }
        public Curve Curve
        {
            get => m_curve;
            set
            {
                Owner?.Document?.checkModifiable();
                m_curve = value;
                (Owner as MEPCurve)?.placeEndConnectors();
                Owner?.Document?.markModified(Owner);
            }
        }
        internal void setQuiet(Curve c) => m_curve = c;
        internal override Location clone() => new LocationCurve(m_curve);
        internal override void moveBy(XYZ t)
        {
            m_curve = m_curve.CreateTransformed(Transform.CreateTranslation(t));
            (Owner as MEPCurve)?.placeEndConnectors();
        }
    }
}
