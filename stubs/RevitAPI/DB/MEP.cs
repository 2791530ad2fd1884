// Revit's stand-in: MEP curves, connectors and systems of Autodesk.Revit.DB and its Mechanical, Plumbing
// and Electrical namespaces. Connectors sit at curve ends (or where the model file puts them on a family
// instance); coincident connectors are joined when a model loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum Domain { Undefined, DomainHvac, DomainPiping, DomainElectrical, DomainCableTrayConduit }
    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 3, Reference = 4, Logical = 8, MasterSurface = 16, NodeReference = 32, AnyEnd = 129, NonEnd = 130, BlankEnd = 256 }
    public enum ConnectorProfileType { Invalid, Round, Rectangular, Oval }
    public enum FlowDirectionType { Bidirectional, In, Out }
    public enum MEPSystemClassification
    {
        UndefinedSystemClassification, SupplyAir, ReturnAir, ExhaustAir, SupplyHydronic, ReturnHydronic, DomesticHotWater,
        DomesticColdWater, Sanitary, Vent, Storm, OtherPipe, FireProtectWet, FireProtectDry, FireProtectPreaction, FireProtectOther,
        Fitting, Global, PowerCircuit, PowerBalanced, PowerUnBalanced, DataCircuit, Communication, FireAlarm, Security, OtherAir
    }
    public enum PartType
    {
        Undefined, Normal, DuctMounted, JunctionBox, AttachesTo, BreaksInto, Elbow, Tee, Transition, Cross, Cap, TapPerpendicular,
        TapAdjustable, Offset, Union, PanelBoard, Transformer, SwitchBoard, OtherPanel, EquipmentSwitch, Switch, ValveBreaksInto,
        SpudPerpendicular, SpudAdjustable, Damper, Wye, LateralTee, LateralCross, Pants, MultiPort, ValveNormal, PipeFlange, ChannelCableTrayTee
    }

    public partial class Connector
    {
        internal readonly List<Connector> m_links = new List<Connector>();
        internal Connector(ConnectorManager manager, int id) { ConnectorManager = manager; Id = id; }
        public ConnectorManager ConnectorManager { get; }
        public Element Owner => ConnectorManager.Owner;
        public int Id { get; }
        public XYZ Origin { get; set; }
        internal XYZ m_direction = XYZ.BasisX;
        public Transform CoordinateSystem
        {
            // The X axis comes from the direction alone in this stub, while Revit's coordinate
            // system follows how the connector is placed in its family or curve.
            get
            {
                XYZ z = m_direction.Normalize();
                XYZ x = Math.Abs(z.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(z).Normalize() : XYZ.BasisX;
                Transform t = Transform.Identity;
                t.Origin = Origin; t.BasisZ = z; t.BasisX = x; t.BasisY = z.CrossProduct(x);
                return t;
            }
        }
        public Domain Domain { get; internal set; } = Domain.DomainHvac;
        public ConnectorType ConnectorType { get; internal set; } = ConnectorType.End;
        public ConnectorProfileType Shape { get; internal set; } = ConnectorProfileType.Round;
        // A size set from outside is a change of the owner, made in a transaction; the stand-in sets the fields.
        internal double m_radius, m_width, m_height;
        public double Radius { get => m_radius; set => resize(ref m_radius, value); }
        public double Width { get => m_width; set => resize(ref m_width, value); }
        public double Height { get => m_height; set => resize(ref m_height, value); }
        private void resize(ref double size, double value) { Owner.Document?.checkModifiable(); size = value; Owner.Document?.markModified(Owner); }
        public double Flow { get; internal set; }
        public FlowDirectionType Direction { get; internal set; }
        public double Coefficient { get; internal set; }
        
        /// <summary>
        /// Null for any owner that is not an MEP curve, while Revit also gives the system of a
        /// connector on a fitting or on equipment.
        /// </summary>
        public MEPSystem MEPSystem => Owner is MEPCurve c ? c.MEPSystem : null;
        public bool IsConnected => m_links.Count > 0;
        public ConnectorSet AllRefs => new ConnectorSet(m_links);
        public bool IsConnectedTo(Connector other) => m_links.Contains(other);
        public void ConnectTo(Connector other)
        {
            Owner.Document.checkModifiable();
            if (!m_links.Contains(other)) { m_links.Add(other); other.m_links.Add(this); }
            Owner.Document.markModified(Owner); Owner.Document.markModified(other.Owner);
        }
        public void DisconnectFrom(Connector other)
        {
            Owner.Document.checkModifiable();
            m_links.Remove(other); other.m_links.Remove(this);
            Owner.Document.markModified(Owner); Owner.Document.markModified(other.Owner);
        }
        internal void disconnectAll()
        {
            foreach (Connector c in m_links.ToList())
            {
                c.m_links.Remove(this);
                // A curve connector (a tap's on a duct) is there only while something is joined to it, as in Revit.
                if (c.ConnectorType == ConnectorType.Curve && !c.IsConnected) c.ConnectorManager.m_items.Remove(c);
            }
            m_links.Clear();
        }
    }

    public partial class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> m_items;
        public ConnectorSet() { m_items = new List<Connector>(); }
        internal ConnectorSet(IEnumerable<Connector> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public void Insert(Connector c) { if (!m_items.Contains(c)) m_items.Add(c); }
        public bool Contains(Connector c) => m_items.Contains(c);
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(m_items);
    }

    public partial class ConnectorSetIterator : IEnumerator
    {
        private readonly List<Connector> m_items; private int m_index = -1;
        internal ConnectorSetIterator(List<Connector> items) { m_items = items; }
        public object Current => m_items[m_index];
        public bool MoveNext() => ++m_index < m_items.Count;
        public void Reset() => m_index = -1;
    }

    public partial class ConnectorManager
    {
        internal readonly List<Connector> m_items = new List<Connector>();
        internal ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors => new ConnectorSet(m_items);
        public ConnectorSet UnusedConnectors => new ConnectorSet(m_items.Where(c => !c.IsConnected));
        public Connector Lookup(int index) => m_items.FirstOrDefault(c => c.Id == index);
        internal Connector add()
        {
            Connector c = new Connector(this, m_items.Count == 0 ? 0 : m_items.Max(i => i.Id) + 1);
            m_items.Add(c);
            return c;
        }
        internal object captureLinks() => m_items.Select(c => c.m_links.ToList()).ToList();
        internal void restoreLinks(object state)
        {
            var links = (List<List<Connector>>)state;
            for (int i = 0; i < m_items.Count && i < links.Count; i++) { m_items[i].m_links.Clear(); m_items[i].m_links.AddRange(links[i]); }
        }
    }

    public abstract partial class MEPModel
    {
        internal readonly FamilyInstance m_owner;
        internal MEPModel(FamilyInstance owner) { m_owner = owner; }
        public ConnectorManager ConnectorManager => m_owner.m_connectors;
        /// <summary>
        /// Always empty in this stub, while Revit returns the electrical systems the instance
        /// belongs to.
        /// </summary>
        public ElementSet GetElectricalSystems() => new ElementSet();
        /// <summary>
        /// Always empty in this stub, while Revit returns the electrical systems assigned to the
        /// instance.
        /// </summary>
        public ISet<Electrical.ElectricalSystem> GetAssignedElectricalSystems() => new HashSet<Electrical.ElectricalSystem>();
    }
    public partial class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(FamilyInstance owner) : base(owner) { }
        public PartType PartType => m_owner.Symbol?.m_props.TryGetValue("partType", out object p) == true ? (PartType)Enum.Parse(typeof(PartType), p.ToString()) : PartType.Normal;
    }

    public partial class MEPCurve : Element
    {
        internal readonly ConnectorManager m_connectors;
        protected MEPCurve()
        {
            m_connectors = new ConnectorManager(this);
            m_connectors.add(); m_connectors.add();
        }
        public ConnectorManager ConnectorManager => m_connectors;
        public virtual double Diameter => paramDouble(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
        public virtual double Width => paramDouble(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
        public virtual double Height => paramDouble(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);
        public Level ReferenceLevel
        {
            get => Document?.GetElement(LevelId) as Level;
            set { Document?.checkModifiable(); LevelId = value?.Id ?? ElementId.InvalidElementId; Document?.markModified(this); }
        }
        public double LevelOffset => ((Location as LocationCurve)?.Curve.GetEndPoint(0).Z ?? 0) - (ReferenceLevel?.Elevation ?? 0);
        public MEPSystem MEPSystem => m_props.TryGetValue("system", out object s) ? Document.GetElement(new ElementId((long)s)) as MEPSystem : null;
        public MEPCurveType MEPCurveType => Document?.GetElement(m_typeId) as MEPCurveType;
        private double paramDouble(BuiltInParameter a, BuiltInParameter b) => (get_Parameter(a) ?? get_Parameter(b))?.AsDouble() ?? 0.0;
        internal void placeEndConnectors()
        {
            if (!(Location is LocationCurve lc) || lc.Curve == null) return;
            Curve c = lc.Curve;
            XYZ d = c.GetEndPoint(1).Subtract(c.GetEndPoint(0)).Normalize();
            m_connectors.m_items[0].Origin = c.GetEndPoint(0); m_connectors.m_items[0].m_direction = d.Negate();
            m_connectors.m_items[1].Origin = c.GetEndPoint(1); m_connectors.m_items[1].m_direction = d;
            foreach (Connector con in m_connectors.m_items)
            {
                con.m_radius = Diameter / 2; con.m_width = Width; con.m_height = Height;
                con.Shape = Diameter > 0 ? ConnectorProfileType.Round : ConnectorProfileType.Rectangular;
                con.Domain = this is Mechanical.Duct || this is Mechanical.FlexDuct ? Domain.DomainHvac
                    : this is Plumbing.Pipe || this is Plumbing.FlexPipe ? Domain.DomainPiping
                    : this is Electrical.CableTray || this is Electrical.Conduit ? Domain.DomainCableTrayConduit : Domain.DomainElectrical;
            }
        }
        internal void disconnectAll() { foreach (Connector c in m_connectors.m_items) c.disconnectAll(); }
        internal override object captureState() => new object[] { base.captureState(), m_connectors.captureLinks() };
        internal override void restoreState(object state)
        {
            object[] s = (object[])state;
            base.restoreState(s[0]);
            placeEndConnectors();
            m_connectors.restoreLinks(s[1]);
        }
    }

    public partial class MEPCurveType : ElementType
    {
        public double Roughness => m_props.TryGetValue("roughness", out object r) ? Convert.ToDouble(r) : 0.0001;
        public ConnectorProfileType Shape => m_props.TryGetValue("shape", out object s) ? (ConnectorProfileType)Enum.Parse(typeof(ConnectorProfileType), s.ToString()) : ConnectorProfileType.Round;
    }

    public partial class MEPSystem : Element
    {
        public ElementSet Elements => new ElementSet(Document.m_elements.Values.Where(e => e.m_props.TryGetValue("system", out object s) && (long)s == Id.Value));
        public Element BaseEquipment => m_props.TryGetValue("baseEquipment", out object b) ? Document.GetElement(new ElementId((long)b)) : null;
        /// <summary>
        /// Always null in this stub, while Revit returns the system's own connector manager.
        /// </summary>
        public ConnectorManager ConnectorManager => null;
        public bool IsEmpty => Elements.IsEmpty;
    }

    public partial class MEPSystemType : ElementType
    {
        public MEPSystemClassification SystemClassification
        {
            get => m_props.TryGetValue("classification", out object c) ? (MEPSystemClassification)Enum.Parse(typeof(MEPSystemClassification), c.ToString()) : MEPSystemClassification.UndefinedSystemClassification;
            internal set => m_props["classification"] = value.ToString();
        }
        public string Abbreviation
        {
            get => get_Parameter(BuiltInParameter.MECHANICAL_SYSTEM_ABBREVIATION_PARAM)?.AsString() ?? "";
            set { Document.checkModifiable(); SetBuiltIn(BuiltInParameter.MECHANICAL_SYSTEM_ABBREVIATION_PARAM, value); Document.markModified(this); }
        }
    }

    public partial class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public partial class ElementSet : IEnumerable
    {
        private readonly List<Element> m_items;
        public ElementSet() { m_items = new List<Element>(); }
        internal ElementSet(IEnumerable<Element> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public bool Insert(Element e) { if (m_items.Contains(e)) return false; m_items.Add(e); return true; }
        public bool Contains(Element e) => m_items.Contains(e);
        public void Clear() => m_items.Clear();
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
        public ElementSetIterator ForwardIterator() => new ElementSetIterator(m_items);
    }
    public partial class ElementSetIterator : IEnumerator
    {
        private readonly List<Element> m_items; private int m_index = -1;
        internal ElementSetIterator(List<Element> items) { m_items = items; }
        public object Current => m_items[m_index];
        public bool MoveNext() => ++m_index < m_items.Count;
        public void Reset() => m_index = -1;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Duct : MEPCurve
    {
        public Duct() { m_category = BuiltInCategory.OST_DuctCurves; }
        public DuctType DuctType => Document?.GetElement(m_typeId) as DuctType;
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ start, XYZ end)
            => MEPCurveFactory.create(new Duct(), document, systemTypeId, ductTypeId, levelId, start, end, "Duct");
    }
    public partial class FlexDuct : MEPCurve { public FlexDuct() { m_category = BuiltInCategory.OST_FlexDuctCurves; } }
    public partial class DuctType : MEPCurveType { }
    public partial class MechanicalSystem : MEPSystem
    {
        public MechanicalSystem() { m_category = BuiltInCategory.OST_DuctSystem; }
        /// <summary>
        /// The same set as Elements in this stub, while in Revit DuctNetwork lists the ducts,
        /// fittings and accessories and Elements lists the terminals and equipment.
        /// </summary>
        public ElementSet DuctNetwork => Elements;
    }
    public partial class MechanicalSystemType : MEPSystemType { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class Pipe : MEPCurve
    {
        public Pipe() { m_category = BuiltInCategory.OST_PipeCurves; }
        public PipeType PipeType => Document?.GetElement(m_typeId) as PipeType;
        public PipeSegment PipeSegment => Document?.GetElement(get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM)?.AsElementId() ?? PipeType?.RoutingPreferenceManager.segmentId() ?? ElementId.InvalidElementId) as PipeSegment;
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ start, XYZ end)
            => MEPCurveFactory.create(new Pipe(), document, systemTypeId, pipeTypeId, levelId, start, end, "Pipe");
    }
    public partial class FlexPipe : MEPCurve { public FlexPipe() { m_category = BuiltInCategory.OST_FlexPipeCurves; } }
    public partial class PipeType : MEPCurveType { }
    public partial class PipeSegment : Segment { }
    public partial class PipingSystem : MEPSystem
    {
        public PipingSystem() { m_category = BuiltInCategory.OST_PipingSystem; }
        /// <summary>
        /// The same set as Elements in this stub, while in Revit PipingNetwork lists the pipes,
        /// fittings and accessories and Elements lists the fixtures and equipment.
        /// </summary>
        public ElementSet PipingNetwork => Elements;
    }
    public partial class PipingSystemType : MEPSystemType { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTray : MEPCurve { public CableTray() { m_category = BuiltInCategory.OST_CableTray; } }
    public partial class CableTrayType : MEPCurveType { }
    public partial class Conduit : MEPCurve { public Conduit() { m_category = BuiltInCategory.OST_Conduit; } }
    public partial class ConduitType : MEPCurveType { }
    public partial class Wire : MEPCurve { public Wire() { m_category = BuiltInCategory.OST_Wire; } }
    public partial class ElectricalSystem : MEPSystem { public ElectricalSystem() { m_category = BuiltInCategory.OST_ElectricalCircuit; } }
}

namespace Autodesk.Revit.DB
{
    internal static class MEPCurveFactory
    {
        internal static readonly BuiltInParameter[] s_sizes = { BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, BuiltInParameter.RBS_CURVE_WIDTH_PARAM,
            BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM };
        internal static T create<T>(T curve, Document document, ElementId systemTypeId, ElementId typeId, ElementId levelId, XYZ start, XYZ end, string name) where T : MEPCurve
        {
            document.checkModifiable();
            curve.m_typeId = typeId;
            curve.LevelId = levelId;
            curve.Location = new LocationCurve(Line.CreateBound(start, end));
            // A new curve takes the size of its type's first sized curve, as Revit takes the routing preference's.
            MEPCurve like = document.m_elements.Values.OfType<T>().FirstOrDefault(e => e.GetTypeId() == typeId);
            foreach (BuiltInParameter bip in s_sizes)
                if (like?.get_Parameter(bip) is Parameter p) curve.SetBuiltIn(bip, p.AsDouble());
            // A duct always has its type's size parameters, a pipe and a conduit a diameter, a cable tray a width and height, as in Revit.
            BuiltInParameter[] sizes = curve is Mechanical.Duct || curve is Mechanical.FlexDuct
                    ? (document.GetElement(typeId) as MEPCurveType)?.Shape == ConnectorProfileType.Round ? new[] { BuiltInParameter.RBS_CURVE_DIAMETER_PARAM } : new[] { BuiltInParameter.RBS_CURVE_WIDTH_PARAM, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM }
                : curve is Plumbing.Pipe || curve is Plumbing.FlexPipe ? new[] { BuiltInParameter.RBS_PIPE_DIAMETER_PARAM }
                : curve is Electrical.Conduit ? new[] { BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM }
                : curve is Electrical.CableTray ? new[] { BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM }
                : new BuiltInParameter[0];
            foreach (BuiltInParameter bip in sizes)
                if (curve.get_Parameter(bip) == null) curve.SetBuiltIn(bip, 0.0);
            // A null or invalid system type id is skipped in this stub, while Revit's Duct.Create
            // and Pipe.Create throw for a system type id that is not valid.
            if (systemTypeId != null && systemTypeId != ElementId.InvalidElementId)
                curve.SetBuiltIn(curve is Mechanical.Duct || curve is Mechanical.FlexDuct ? BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM : BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, systemTypeId);
            document.addElement(curve, name);
            curve.placeEndConnectors();
            return curve;
        }
    }
}
