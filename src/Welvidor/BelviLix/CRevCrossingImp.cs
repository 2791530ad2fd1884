using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// What a crossing command does: the user picks the ducts or pipes to cross with and the
    /// segment they cross; the route wizard gives each a detour around it, which is drawn with
    /// segments of the host's type, size and system and elbows at the turns.
    /// </summary>
    public abstract unsafe class CRevCrossingImp : IDisposable
    {
        /// <summary>
        /// The room kept between a detour and the segment it crosses: 50 mm.
        /// </summary>
        public const double clearance = 50 / 304.8;

        protected CRevCrossingImp(UIDocument uiDocument)
        {
            m_uiDocument = uiDocument;
        }

        /// <summary>
        /// Whether several segments cross at once.
        /// </summary>
        protected abstract bool multiple { get; }

        /// <summary>
        /// Whether the detour around the crossed element goes up, rather than sideways in plan.
        /// </summary>
        protected abstract bool vertical(Element crossed);

        public List<MEPCurve> hosts { get; private set; } = new List<MEPCurve>();

        public Element crossed { get; private set; }

        public void init()
        {
            hosts = new List<MEPCurve>();
            crossed = null;
        }

        public void finishCommand()
        {
            if (m_wizard != null)
            {
                Module1.clearWizardRouteArray(&m_wizard->CRouteWizard);
                Marshal.FreeHGlobal((IntPtr)m_wizard);
                m_wizard = null;
            }
        }

        public void Dispose()
        {
            finishCommand();
        }

        /// <summary>
        /// The hosts the user picks and the segment they cross, in the array the route wizard takes;
        /// null when the user picks no host.
        /// </summary>
        internal unsafe CConnectionHostArray* askHosts()
        {
            Func<Element, bool> isHost = e => e is Duct || e is Pipe;
            hosts = (multiple ? m_uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(isHost), CRevString.localStr(65903, "Select the segments to cross with"))
                : new List<Reference> { m_uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(isHost), CRevString.localStr(65904, "Select the segment to cross with")) })
                .Select(r => (MEPCurve)m_uiDocument.Document.GetElement(r)).ToList();
            crossed = m_uiDocument.Document.GetElement(m_uiDocument.Selection.PickObject(ObjectType.Element,
                new ElementPredicateFilter(e => e.Location is LocationCurve && !hosts.Any(h => h.Id == e.Id)), CRevString.localStr(65905, "Select the segment to cross")));
            if (hosts.Count == 0)
            {
                return null;
            }
            CConnectionHostArray* array = CConnectionHostArray.create(hosts.Count);
            foreach (MEPCurve host in hosts)
            {
                CConnectionHost* item = array->itemAs(array->CObjArray.numberOfItems++);
                item->hostId = host.Id.Value;
                item->size = size(host);
                line(host, item->line);
            }
            return array;
        }

        /// <summary>
        /// The crossing's settings: its direction, clearance and the crossed segment.
        /// </summary>
        internal unsafe bool askSettings(CRouteSettings* settings)
        {
            settings->vertical = vertical(crossed);
            settings->clearance = clearance;
            line(crossed, settings->obstacle);
            settings->obstacle[6] = size(crossed);
            return true;
        }

        internal unsafe CRouteWizard* createRouteWizard()
        {
            finishCommand();
            m_wizard = CCrossingRouteWizard.create();
            return &m_wizard->CRouteWizard;
        }

        /// <summary>
        /// Draws the routes in one transaction: each host ends where its detour leaves it, the
        /// detour's segments follow, and a new segment takes the host's far end over from where the
        /// detour joins its line again.
        /// </summary>
        internal unsafe bool drawRoute(CRouteArray* routes)
        {
            Document document = m_uiDocument.Document;
            using (Transaction transaction = new Transaction(document, CRevString.localStr(65902, "Crossing")))
            {
                transaction.Start();
                for (int i = 0; i < routes->numberOfItems; i++)
                {
                    CRoute* route = routes->items + i;
                    MEPCurve host = (MEPCurve)document.GetElement(new ElementId(route->hostId));
                    XYZ[] points = Enumerable.Range(0, 4).Select(k => new XYZ(route->points[3 * k], route->points[3 * k + 1], route->points[3 * k + 2])).ToArray();
                    Curve line = ((LocationCurve)host.Location).Curve;
                    MEPCurve rest = CRevModellingUtil.segment(host, points[3], line.GetEndPoint(1));
                    CRevModellingUtil.reconnect(host.ConnectorManager.Lookup(1), rest.ConnectorManager.Lookup(1));
                    ((LocationCurve)host.Location).Curve = Line.CreateBound(line.GetEndPoint(0), points[0]);
                    CRevModellingUtil.reconnectTaps(host, rest);
                    MEPCurve previous = host;
                    foreach (MEPCurve next in new[] { CRevModellingUtil.segment(host, points[0], points[1]), CRevModellingUtil.segment(host, points[1], points[2]), CRevModellingUtil.segment(host, points[2], points[3]), rest })
                    {
                        document.Create.NewElbowFitting(previous.ConnectorManager.Lookup(1), next.ConnectorManager.Lookup(0));
                        previous = next;
                    }
                }
                transaction.Commit();
            }
            return routes->numberOfItems > 0;
        }

        /// <summary>
        /// The crossing from the picks to the drawing, for a command that holds no route wizard of its own.
        /// </summary>
        internal unsafe bool cross()
        {
            init();
            CConnectionHostArray* array = askHosts();
            if (array == null)
            {
                return false;
            }
            try
            {
                CRouteSettings settings;
                askSettings(&settings);
                return drawRoute(CRouteWizard.route(createRouteWizard(), array, &settings));
            }
            finally
            {
                CConnectionHostArray.delete(array);
            }
        }

        private static double size(Element element)
        {
            MEPCurve curve = element as MEPCurve;
            return curve == null ? 0.0 : Math.Max(curve.Diameter, Math.Max(curve.Width, curve.Height));
        }

        private static unsafe void line(Element element, double* xyz)
        {
            Curve curve = ((LocationCurve)element.Location).Curve;
            for (int end = 0; end < 2; end++)
            {
                XYZ point = curve.GetEndPoint(end);
                xyz[3 * end] = point.X;
                xyz[3 * end + 1] = point.Y;
                xyz[3 * end + 2] = point.Z;
            }
        }

        private readonly UIDocument m_uiDocument;
        private unsafe CCrossingRouteWizard* m_wizard;
    }
}
