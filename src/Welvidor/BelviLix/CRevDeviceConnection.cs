using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The drawing of a device's connection along the route the route wizard gives it.
    /// </summary>
    public static class CRevDeviceConnection
    {
        /// <summary>
        /// Draws the route from where it leaves the duct part to the device's connector: a duct of
        /// the type, the device's size and the curve's system and level a leg (the last a flex duct
        /// when a flex duct type is given), elbows at the turns, joined to the device. From an open
        /// end (the curve's or a fitting's connector) the route is joined to it, by a transition when
        /// the sizes differ; into the curve's line by a tap, or by a tee that splits the curve there.
        /// The elements made.
        /// </summary>
        public static List<Element> draw(XYZ[] route, Connector device, MEPCurve curve, Connector end, ElementId ductTypeId, ElementId flexTypeId, PreferredJunctionType junction)
        {
            Document document = curve.Document;
            List<XYZ> points = new List<XYZ>();
            foreach (XYZ point in route)
            {
                if (points.Count > 1 && point.Subtract(points[points.Count - 1]).Normalize().IsAlmostEqualTo(points[points.Count - 1].Subtract(points[points.Count - 2]).Normalize()))
                {
                    points[points.Count - 1] = point;
                }
                else if (points.Count == 0 || !point.IsAlmostEqualTo(points[points.Count - 1]))
                {
                    points.Add(point);
                }
            }
            ElementId system = curve.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM)?.AsElementId() ?? ElementId.InvalidElementId;
            List<Element> made = new List<Element>();
            MEPCurve previous = null, first = null;
            for (int i = 1; i < points.Count; i++)
            {
                MEPCurve leg = i == points.Count - 1 && flexTypeId != ElementId.InvalidElementId
                    ? FlexDuct.Create(document, system, flexTypeId, curve.LevelId, new List<XYZ> { points[i - 1], points[i] })
                    : Duct.Create(document, system, ductTypeId, curve.LevelId, points[i - 1], points[i]);
                CRevModellingUtil.sizeLike(leg, device);
                if (previous != null)
                {
                    made.Add(document.Create.NewElbowFitting(previous.ConnectorManager.Lookup(1), leg.ConnectorManager.Lookup(0)));
                }
                made.Add(leg);
                first = first ?? leg;
                previous = leg;
            }
            previous.ConnectorManager.Lookup(1).ConnectTo(device);
            Connector start = first.ConnectorManager.Lookup(0);
            if (end != null)
            {
                if (new CRevConnector(end).isReducerNeededWith(new CRevConnector(device)))
                {
                    made.Add(document.Create.NewTransitionFitting(end, start));
                }
                else
                {
                    end.ConnectTo(start);
                }
            }
            else if (junction == PreferredJunctionType.Tap)
            {
                made.Add(document.Create.NewTakeoffFitting(start, curve));
            }
            else
            {
                Curve line = ((LocationCurve)curve.Location).Curve;
                MEPCurve rest = CRevModellingUtil.segment(curve, points[0], line.GetEndPoint(1));
                CRevModellingUtil.reconnect(curve.ConnectorManager.Lookup(1), rest.ConnectorManager.Lookup(1));
                ((LocationCurve)curve.Location).Curve = Line.CreateBound(line.GetEndPoint(0), points[0]);
                CRevModellingUtil.reconnectTaps(curve, rest);
                made.Add(rest);
                made.Add(document.Create.NewTeeFitting(curve.ConnectorManager.Lookup(1), rest.ConnectorManager.Lookup(0), start));
            }
            return made;
        }
    }
}
