using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// A cable packet: a run of conduits joined end to end, routed along cable trays. A device is
    /// connected to the packet when its cable packet parameter holds the unique id of one of the
    /// packet's conduits. In a view, the connection line of a device runs from the device to the
    /// nearest point of the packet, both projected onto the view's work plane.
    /// </summary>
    public class CablePacket
    {
        /// <summary>
        /// The packet that the conduit belongs to: the conduits reached from it through connected
        /// conduit ends.
        /// </summary>
        public CablePacket(Conduit conduit)
        {
            m_conduits = new List<Conduit> { conduit };
            for (int i = 0; i < m_conduits.Count; i++)
            {
                foreach (Connector end in m_conduits[i].ConnectorManager.Connectors)
                {
                    foreach (Connector other in end.AllRefs)
                    {
                        Conduit next = other.Owner as Conduit;
                        if (next != null && !m_conduits.Any(c => c.Id == next.Id))
                        {
                            m_conduits.Add(next);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The conduits of the packet.
        /// </summary>
        public List<Conduit> conduits
        {
            get { return m_conduits; }
        }

        /// <summary>
        /// Whether the device can be connected to a cable packet: it has the cable packet parameter.
        /// </summary>
        public static bool canConnect(Autodesk.Revit.DB.Element element)
        {
            return element is FamilyInstance && element.LookupParameter(CParamDefs.name(CSharedParamId.CablePacketParamId)) != null;
        }

        /// <summary>
        /// Lets the user pick a conduit of a cable packet.
        /// </summary>
        public static CablePacket pick(UIDocument uiDocument)
        {
            Reference picked = uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(e => e is Conduit), "Select a cable packet");
            return new CablePacket((Conduit)uiDocument.Document.GetElement(picked));
        }

        /// <summary>
        /// Routes a new cable packet of the conduit type along the trays, which must join end to end
        /// into one open run; null when they don't. Needs an open transaction.
        /// </summary>
        public static CablePacket route(Document document, IList<CableTray> trays, ElementId conduitTypeId)
        {
            List<CableTray> left = trays.ToList();
            Func<XYZ, CableTray, bool> touches = (point, tray) => ends(tray).Any(e => e.IsAlmostEqualTo(point, sm_tolerance));
            // The run starts at a tray end that no other tray meets.
            CableTray current = left.FirstOrDefault(t => ends(t).Any(p => !left.Any(o => o != t && touches(p, o))));
            if (current == null)
            {
                return null;
            }
            XYZ point = ends(current).First(p => !left.Any(o => o != current && touches(p, o)));
            Conduit first = null;
            Conduit previous = null;
            while (current != null)
            {
                left.Remove(current);
                XYZ next = ends(current).First(p => !p.IsAlmostEqualTo(point, sm_tolerance));
                Conduit conduit = Conduit.Create(document, conduitTypeId, point, next, current.LevelId);
                if (previous != null)
                {
                    endAt(previous, point).ConnectTo(endAt(conduit, point));
                }
                first = first ?? conduit;
                previous = conduit;
                point = next;
                current = left.FirstOrDefault(t => touches(point, t));
            }
            return left.Count == 0 ? new CablePacket(first) : null;
        }

        /// <summary>
        /// The devices connected to the packet.
        /// </summary>
        public List<FamilyInstance> connectedDevices()
        {
            HashSet<String> ids = new HashSet<String>(m_conduits.Select(c => c.UniqueId));
            return new FilteredElementCollector(m_conduits[0].Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(d =>
            {
                String packet = "";
                return CElementParameters.tryGetValue<String>(d, CSharedParamId.CablePacketParamId, ref packet) && ids.Contains(packet);
            }).ToList();
        }

        /// <summary>
        /// Connects the device to the packet; false when it has no cable packet parameter.
        /// </summary>
        public bool connect(FamilyInstance device)
        {
            using (CElementParameters parameters = new CElementParameters(device))
            {
                return parameters.setValue<String>(CSharedParamId.CablePacketParamId, m_conduits[0].UniqueId);
            }
        }

        /// <summary>
        /// Draws the connection lines that the view lacks as detail lines; returns how many.
        /// </summary>
        public int showConnections(View view)
        {
            List<Line> drawn = drawnLines(view).Select(l => (Line)l.GeometryCurve).ToList();
            int count = 0;
            foreach (Line line in connectionLines(view))
            {
                if (!drawn.Any(d => sameLine(d, line)))
                {
                    view.Document.Create.NewDetailCurve(view, line);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Deletes the packet's connection lines from every view; returns how many.
        /// </summary>
        public int hideConnections()
        {
            Document document = m_conduits[0].Document;
            List<ElementId> lines = new List<ElementId>();
            foreach (View view in new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>().Where(v => !v.IsTemplate))
            {
                List<Line> expected = connectionLines(view);
                lines.AddRange(drawnLines(view).Where(d => expected.Any(l => sameLine((Line)d.GeometryCurve, l))).Select(d => d.Id));
            }
            if (lines.Count > 0)
            {
                document.Delete(lines);
            }
            return lines.Count;
        }

        /// <summary>
        /// The connection line of each connected device, projected onto the view's work plane.
        /// </summary>
        private List<Line> connectionLines(View view)
        {
            XYZ normal = view.ViewDirection.Normalize();
            XYZ origin = view.SketchPlane?.GetPlane().Origin ?? view.Origin;
            Func<XYZ, XYZ> project = p => p.Subtract(normal.Multiply(normal.DotProduct(p.Subtract(origin))));
            List<Line> lines = new List<Line>();
            foreach (FamilyInstance device in connectedDevices())
            {
                XYZ point = (device.Location as LocationPoint)?.Point;
                if (point == null)
                {
                    continue;
                }
                XYZ nearest = m_conduits.Select(c => ((LocationCurve)c.Location).Curve.Project(point).XYZPoint).OrderBy(p => p.DistanceTo(point)).First();
                XYZ start = project(point);
                XYZ end = project(nearest);
                if (start.DistanceTo(end) > sm_tolerance)
                {
                    lines.Add(Line.CreateBound(start, end));
                }
            }
            return lines;
        }

        private static IEnumerable<CurveElement> drawnLines(View view)
        {
            return new FilteredElementCollector(view.Document).OfClass(typeof(CurveElement)).WherePasses(new ElementOwnerViewFilter(view.Id))
                .Cast<CurveElement>().Where(c => c is DetailCurve && c.GeometryCurve is Line);
        }

        private static bool sameLine(Line a, Line b)
        {
            return a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(0), sm_tolerance) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(1), sm_tolerance)
                || a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(1), sm_tolerance) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(0), sm_tolerance);
        }

        private static XYZ[] ends(MEPCurve curve)
        {
            Curve line = ((LocationCurve)curve.Location).Curve;
            return new[] { line.GetEndPoint(0), line.GetEndPoint(1) };
        }

        private static Connector endAt(MEPCurve curve, XYZ point)
        {
            return curve.ConnectorManager.Connectors.Cast<Connector>().First(c => c.Origin.IsAlmostEqualTo(point, sm_tolerance));
        }

        private static readonly double sm_tolerance = 1e-6;

        private readonly List<Conduit> m_conduits;
    }
}
