// Revit's stand-in: what the generic AHU's connector editor reads and changes: connectors' systems and
// coordinate systems, a family document's parameters (FamilyManager), extrusions (boxes) and
// connector elements, and loading an edited family back into the project.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType, SupplyAir, ReturnAir, ExhaustAir, OtherAir, Fitting, Global }
}

namespace Autodesk.Revit.DB
{
    public partial class Connector
    {
        public Mechanical.DuctSystemType DuctSystemType { get; internal set; }
    }

    public partial class FamilyParameter
    {
        internal FamilyParameter(Parameter parameter) { m_parameter = parameter; }
        internal readonly Parameter m_parameter;
        public Definition Definition => m_parameter.Definition;
        public StorageType StorageType => m_parameter.StorageType;
    }

    /// <summary>
    /// A family document's parameters: the owner family's parameters; an element's parameter is
    /// associated with the family parameter of its name (`props.associated`: element parameter name to
    /// family parameter name).
    /// </summary>
    public partial class FamilyManager
    {
        private readonly Document m_doc;
        internal FamilyManager(Document doc) { m_doc = doc; }
        private Family owner => m_doc.OwnerFamily;
        public FamilyParameter get_Parameter(string name) => owner?.LookupParameter(name) is Parameter p ? new FamilyParameter(p) : null;
        public void Set(FamilyParameter parameter, double value)
        {
            m_doc.checkModifiable();
            parameter.m_parameter.m_value = value;
        }
        public FamilyParameter GetAssociatedFamilyParameter(Parameter parameter)
            => parameter?.Element != null && parameter.Element.m_props.TryGetValue("associated." + parameter.Definition.Name, out object n) ? get_Parameter((string)n) : null;
        public void RemoveParameter(FamilyParameter parameter)
        {
            m_doc.checkModifiable();
            owner.m_params.Remove(parameter.m_parameter);
        }
    }

    public partial class Document
    {
        public FamilyManager FamilyManager => IsFamilyDocument ? new FamilyManager(this) : null;
    }

    /// <summary>
    /// A family's extrusion: a box (`props.bbox`) extruded between its start and end offsets.
    /// </summary>
    public partial class Extrusion : Element
    {
        public double StartOffset => m_props.TryGetValue("startOffset", out object s) ? Convert.ToDouble(s) : 0.0;
        public double EndOffset => m_props.TryGetValue("endOffset", out object e) ? Convert.ToDouble(e) : 0.0;
    }

    /// <summary>
    /// A connector of a family document: its place and direction (`point`, `props.direction`) and profile.
    /// </summary>
    public partial class ConnectorElement : Element
    {
        public XYZ Origin => (Location as LocationPoint)?.Point ?? XYZ.Zero;
        public ConnectorProfileType Shape => m_props.TryGetValue("shape", out object s) ? (ConnectorProfileType)Enum.Parse(typeof(ConnectorProfileType), (string)s) : ConnectorProfileType.Round;
        public Transform CoordinateSystem
        {
            get
            {
                XYZ z = m_props.TryGetValue("direction", out object d) && d is List<object> l ? new XYZ((double)l[0], (double)l[1], (double)l[2]) : XYZ.BasisZ;
                XYZ x = Math.Abs(z.Z) > 0.9 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(z).Normalize();
                Transform t = Transform.Identity;
                t.Origin = Origin; t.BasisZ = z; t.BasisX = x; t.BasisY = z.CrossProduct(x);
                return t;
            }
        }
    }
}
