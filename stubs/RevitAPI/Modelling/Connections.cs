// Revit's stand-in: what the duct connection and the floor heat install call of Autodesk.Revit.DB and
// Autodesk.Revit.Creation: the MEP model of equipment and devices, a duct type's preferred junction (props "preferredJunctionType", Tee unless
// given), takeoffs (a tap fitting joined to the branch and to a curve connector added on the main
// duct's line where the branch's end falls on it) and transitions between connectors, and flex pipes through points (the
// line from the first point to the last; all points kept in props "points"; the bottom elevation is
// kept as the parameter it is set to, the pipe is not moved by it).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public enum PreferredJunctionType { Tee, Tap }

    public partial class Connector
    {
        public bool IsValidObject => Owner?.IsValidObject ?? false;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class MechanicalEquipment : MEPModel
    {
        internal MechanicalEquipment(FamilyInstance owner) : base(owner) { }
    }

    public partial class DuctType
    {
        public PreferredJunctionType PreferredJunctionType
            => m_props.TryGetValue("preferredJunctionType", out object j) ? (PreferredJunctionType)Enum.Parse(typeof(PreferredJunctionType), j.ToString()) : PreferredJunctionType.Tee;
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            Connector onCurve = curve.ConnectorManager.add();
            Fittings.copy(connector, onCurve, ((LocationCurve)curve.Location).Curve.Project(connector.Origin).XYZPoint, connector.m_direction.Negate());
            onCurve.ConnectorType = ConnectorType.Curve;
            FamilyInstance tap = Fittings.insert(PartType.TapPerpendicular, connector, onCurve);
            return tap;
        }

        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2) => Fittings.insert(PartType.Transition, connector1, connector2);

        public DB.Plumbing.FlexPipe NewFlexPipe(IList<XYZ> points, DB.Plumbing.FlexPipeType pipeType)
        {
            DB.Plumbing.FlexPipe pipe = DB.Plumbing.FlexPipe.Create(m_doc, ElementId.InvalidElementId, pipeType.Id, ElementId.InvalidElementId, points);
            pipe.m_props["points"] = points.SelectMany(p => new object[] { p.X, p.Y, p.Z }).ToList();
            pipe.SetBuiltIn(BuiltInParameter.RBS_SYSTEM_BOTTOM_ELEVATION_PARAM, 0.0);
            return pipe;
        }
    }
}
