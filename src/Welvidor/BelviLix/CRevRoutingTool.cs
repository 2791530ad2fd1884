using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The routing tools: a route of segments of a category between two open ends the user picks,
    /// running along x, then y, then z, of the first segment's type, size and system, with elbows
    /// at the turns and joined at both ends.
    /// </summary>
    public static class CRevRoutingTool
    {
        public static bool route(UIDocument uiDocument, BuiltInCategory category)
        {
            Document document = uiDocument.Document;
            ElementPredicateFilter open = new ElementPredicateFilter(e => e is MEPCurve && e.Category?.BuiltInCategory == category && CRevElement.connectors(e).Any(c => !c.IsConnected));
            Connector from = openEnd(document, uiDocument.Selection.PickObject(ObjectType.Element, open, CRevString.localStr(65910, "Select the segment to route from near its open end")));
            Connector to = openEnd(document, uiDocument.Selection.PickObject(ObjectType.Element, open, CRevString.localStr(65911, "Select the segment to route to near its open end")));
            XYZ a = from.Origin, b = to.Origin, start = a, end = b, outOfFrom = from.CoordinateSystem.BasisZ, outOfTo = to.CoordinateSystem.BasisZ;
            // A first leg that would run back into the end routed from leaves it along the end's own direction
            // first, by twice the segment's size, and its axis comes last; a last leg that would run back into the
            // end routed to comes into it that way, its axis first. Where both ends are left so on the same axis,
            // the legs between first go halfway along the other axis that differs most, clear of both segments' lines.
            List<int> axes = new List<int> { 0, 1, 2 };
            double step = 2 * System.Math.Max(((MEPCurve)from.Owner).Diameter, ((MEPCurve)from.Owner).Width);
            int axis = axes.FirstOrDefault(k => System.Math.Abs(b[k] - a[k]) > 1e-9), leftAlong = -1;
            if (System.Math.Sign(b[axis] - a[axis]) * outOfFrom[axis] < -0.999)
            {
                start = a.Add(outOfFrom.Multiply(step));
                axes.Remove(axis);
                axes.Add(axis);
                leftAlong = axis;
            }
            List<XYZ> points = new List<XYZ> { a, start };
            System.Func<XYZ, int, double, XYZ> moved = (p, k, v) => new XYZ(k == 0 ? v : p.X, k == 1 ? v : p.Y, k == 2 ? v : p.Z);
            axis = axes.LastOrDefault(k => System.Math.Abs(b[k] - start[k]) > 1e-9);
            if (System.Math.Sign(b[axis] - start[axis]) * outOfTo[axis] > 0.999)
            {
                end = b.Add(outOfTo.Multiply(step));
                axes.Remove(axis);
                axes.Insert(0, axis);
                if (axis == leftAlong)
                {
                    int across = axes.Skip(1).OrderByDescending(k => System.Math.Abs(b[k] - a[k])).First();
                    points.Add(moved(start, across, (a[across] + b[across]) / 2));
                }
            }
            foreach (int k in axes)
            {
                points.Add(moved(points[points.Count - 1], k, end[k]));
            }
            points.Add(b);
            points = points.Where((p, i) => i == 0 || !p.IsAlmostEqualTo(points[i - 1])).ToList();
            using (Transaction transaction = new Transaction(document, CRevString.localStr(65912, "Routing Tool")))
            {
                transaction.Start();
                Connector previous = from;
                for (int i = 1; i < points.Count; i++)
                {
                    MEPCurve segment = CRevModellingUtil.segment((MEPCurve)from.Owner, points[i - 1], points[i]);
                    join(previous, segment.ConnectorManager.Lookup(0));
                    previous = segment.ConnectorManager.Lookup(1);
                }
                join(previous, to);
                transaction.Commit();
            }
            return true;
        }

        /// <summary>
        /// Joins ends that run on in line directly, others with an elbow.
        /// </summary>
        private static void join(Connector a, Connector b)
        {
            if (a.CoordinateSystem.BasisZ.DotProduct(b.CoordinateSystem.BasisZ) < -0.999)
            {
                a.ConnectTo(b);
            }
            else
            {
                a.Owner.Document.Create.NewElbowFitting(a, b);
            }
        }

        private static Connector openEnd(Document document, Reference reference)
        {
            return CRevElement.connectors(document.GetElement(reference)).Where(c => !c.IsConnected).OrderBy(c => c.Origin.DistanceTo(reference.GlobalPoint)).First();
        }
    }
}
