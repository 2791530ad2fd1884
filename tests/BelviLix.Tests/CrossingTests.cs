/*
 * Tests the crossing commands, which detour a pipe or duct around a crossed segment, and the pipe
 * routing tool, which joins two picked open ends. Each test loads the shared model with its own
 * picks, records the element ids before the run, and checks only what the command added or
 * changed. The crossing theory works out the expected stop point and turn point from the two
 * segments' sizes and the crossing clearance.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class CrossingTests
    {
        /// <summary>
        /// Every element id in the document, used as the before snapshot for finding added
        /// elements.
        /// </summary>
        private static long[] Ids(Host host) => new FilteredElementCollector(host.Doc).ToElementIds().Select(id => id.Value).ToArray();

        [Theory]
        [InlineData(typeof(CExtHorizontalCrossing), "{ \"element\": 111 }", 117, 0, 1, 0)]
        [InlineData(typeof(CExtMultiHorizontalCrossing), "{ \"elements\": [115] }", 119, -1, 0, 0)]
        [InlineData(typeof(CExtMultiVerticalCrossing), "{ \"elements\": [100] }", 118, 0, 0, 1)]
        [InlineData(typeof(CExtMultiCrossing), "{ \"elements\": [102] }", 114, 0, 0, 1)]
        // A riser goes sideways across the crossed segment in plan, whichever the command.
        [InlineData(typeof(CExtHorizontalCrossing), "{ \"element\": 117 }", 111, 0, 1, 0)]
        [InlineData(typeof(CExtMultiCrossing), "{ \"elements\": [117] }", 111, 0, 1, 0)]
        public void ACrossingDetoursTheHostAroundTheCrossedSegment(Type command, string hosts, long crossed, double x, double y, double z)
        {
            // The host picks come first, then the crossed segment.
            Host host = ModellingTests.Model(hosts + ", { \"element\": " + crossed + " }");
            // Reads the host id from the digits in the picks text; each row names a single host,
            // so the digits form one id.
            long hostId = long.Parse(new string(hosts.Where(char.IsDigit).ToArray()));
            MEPCurve curve = host.Get<MEPCurve>(hostId), obstacle = host.Get<MEPCurve>(crossed);
            XYZ far = ((LocationCurve)curve.Location).Curve.GetEndPoint(1);
            // The host's far end and its connections are recorded before the run, because the
            // command moves that end and hands its joints to a new segment.
            Connector[] farJoints = curve.ConnectorManager.Lookup(1).AllRefs.Cast<Connector>().ToArray();
            long[] before = Ids(host);

            Assert.Equal(Result.Succeeded, host.Run((IExternalCommand)Activator.CreateInstance(command), out _));

            // The host stops short of the crossed segment by half its size, its own size and the clearance; the detour
            // leaves it at a right angle by the two sizes' halves and the clearance.
            double size = Math.Max(curve.Diameter, curve.Width), other = obstacle.Diameter;
            XYZ leave = ((LocationCurve)curve.Location).Curve.GetEndPoint(1);
            // The host's moved end stands off the crossed segment's axis by half the crossed size,
            // the whole host size and the clearance.
            Assert.Equal(other / 2 + size + CRevCrossingImp.clearance, ((LocationCurve)obstacle.Location).Curve.Project(leave).Distance, 6);
            MEPCurve[] added = new FilteredElementCollector(host.Doc).OfClass(typeof(MEPCurve)).Cast<MEPCurve>().Where(c => !before.Contains(c.Id.Value)).ToArray();
            // The turn point is that end moved along the row's (x, y, z) direction by half of each
            // size plus the clearance; some added segment has to start there.
            XYZ turn = leave.Add(new XYZ(x, y, z).Multiply((size + other) / 2 + CRevCrossingImp.clearance));
            Assert.Contains(added, c => ((LocationCurve)c.Location).Curve.GetEndPoint(0).IsAlmostEqualTo(turn, 1e-6));

            // The last new segment ends where the host ended, joined where it was.
            MEPCurve rest = added.Single(c => ((LocationCurve)c.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(far));
            // The connections on the old far end now belong to the last added segment.
            Assert.Equal(farJoints, rest.ConnectorManager.Lookup(1).AllRefs.Cast<Connector>().ToArray());
            // The shortened host's end is joined, to the detour's first fitting.
            Assert.True(curve.ConnectorManager.Lookup(1).IsConnected);
        }

        [Fact]
        public void ATapBeyondTheCrossingWhoseBranchIsOpenGoesOnTheAxisOfTheNewSegment()
        {
            // Pipe 111 gets a tap at x = 18, beyond riser 117; its branch starts off the axis and is deleted, so the tap's branch is open.
            Host host = ModellingTests.Model("{ \"element\": 111 }, { \"element\": 117 }");
            using (Transaction t = new Transaction(host.Doc, "tap"))
            {
                t.Start();
                // The branch starts 0.1 ft off pipe 111's axis at y = 5; once it is deleted, the
                // tap's branch connector is left open.
                MEPCurve branch = Autodesk.Revit.DB.Plumbing.Pipe.Create(host.Doc, new ElementId(33), new ElementId(31), new ElementId(10), new XYZ(18, 5.1, 8), new XYZ(18, 7, 8));
                host.Doc.Create.NewTakeoffFitting(branch.ConnectorManager.Lookup(0), host.Get<MEPCurve>(111));
                host.Doc.Delete(branch.Id);
                t.Commit();
            }
            long[] before = Ids(host);

            Assert.Equal(Result.Succeeded, host.Run(new CExtHorizontalCrossing(), out _));
            MEPCurve rest = new FilteredElementCollector(host.Doc).OfClass(typeof(MEPCurve)).Cast<MEPCurve>()
                .Single(c => !before.Contains(c.Id.Value) && ((LocationCurve)c.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(20, 5, 8)));
            Connector onRest = rest.ConnectorManager.Connectors.Cast<Connector>().Single(c => c.ConnectorType == ConnectorType.Curve);
            // The tap has moved onto the new segment's axis, y = 5, at its x of 18.
            Assert.True(onRest.Origin.IsAlmostEqualTo(new XYZ(18, 5, 8)));
            // Only the tap's branch connector stays open; its connector on the pipe is joined.
            Assert.Single(CRevElement.connectors(onRest.AllRefs.Cast<Connector>().Single().Owner), c => !c.IsConnected);
        }

        [Fact]
        public void ARoutingToolRunsAlongTheAxesBetweenTwoOpenEndsWithElbowsAtTheTurns()
        {
            // From pipe 116's end at (5, 30, 8) to pipe 118's end at (5, 3, 9).
            Host host = ModellingTests.Model("{ \"element\": 116, \"point\": [5.0, 30.0, 8.0] }, { \"element\": 118, \"point\": [5.0, 3.0, 9.0] }");
            long[] before = Ids(host);

            Assert.Equal(Result.Succeeded, host.Run(new CExtPipeRoutingTool(), out _));
            MEPCurve[] route = new FilteredElementCollector(host.Doc).OfClass(typeof(MEPCurve)).Cast<MEPCurve>().Where(c => !before.Contains(c.Id.Value)).ToArray();
            // The route runs 30 − 3 = 27 ft along y and then 9 − 8 = 1 ft along z.
            Assert.Equal(new[] { 27.0, 1.0 }, route.Select(c => Math.Round(((LocationCurve)c.Location).Curve.Length, 6)));
            Assert.All(route, c => Assert.True(c.ConnectorManager.Connectors.Cast<Connector>().All(e => e.IsConnected)));
            // Three fittings are added.
            Assert.Equal(3, new FilteredElementCollector(host.Doc).OfClass(typeof(FamilyInstance)).Count(i => !before.Contains(i.Id.Value)));
        }

        [Fact]
        public void ARouteBetweenEndsThatBothFaceAwayOnOneAxisRunsClearOfBothSegments()
        {
            // From pipe 116's end (5, 30, 8), facing +x, to pipe 110's start (0, 5, 8), facing -x.
            Host host = ModellingTests.Model("{ \"element\": 116, \"point\": [5.0, 30.0, 8.0] }, { \"element\": 110, \"point\": [0.0, 5.0, 8.0] }");
            long[] before = Ids(host);

            Assert.Equal(Result.Succeeded, host.Run(new CExtPipeRoutingTool(), out _));
            // Points in the middle of the two picked pipes; no new segment may run over either.
            XYZ[] middles = { new XYZ(2.5, 30, 8), new XYZ(5, 5, 8) };
            Assert.All(new FilteredElementCollector(host.Doc).OfClass(typeof(MEPCurve)).Where(c => !before.Contains(c.Id.Value)),
                c => Assert.All(middles, m => Assert.True(((LocationCurve)c.Location).Curve.Distance(m) > 0.1)));
            Assert.All(new FilteredElementCollector(host.Doc).OfClass(typeof(FamilyInstance)).Where(i => !before.Contains(i.Id.Value)),
                elbow => Assert.True(CRevElement.connectors(elbow)[0].CoordinateSystem.BasisZ.DotProduct(CRevElement.connectors(elbow)[1].CoordinateSystem.BasisZ) < 0.999));
        }

        [Theory]
        [InlineData("{ \"element\": 116, \"point\": [0.0, 30.0, 8.0] }", 116)]
        [InlineData("{ \"element\": 118, \"point\": [5.0, 3.0, 9.0] }", 118)]
        public void ARouteLeavesThePickedEndsAlongTheirOwnDirectionNotBackOverTheirSegments(string from, long fromId)
        {
            // To riser 117's bottom end, facing down; from pipe 116's start, facing -x, or pipe 118's end, facing +y.
            Host host = ModellingTests.Model(from + ", { \"element\": 117, \"point\": [15.0, 5.0, 0.0] }");
            long[] before = Ids(host);

            Assert.Equal(Result.Succeeded, host.Run(new CExtPipeRoutingTool(), out _));
            Curve[] route = new FilteredElementCollector(host.Doc).OfClass(typeof(MEPCurve)).Where(c => !before.Contains(c.Id.Value)).Select(c => ((LocationCurve)c.Location).Curve).ToArray();
            // Every connector on the picked segment and on the riser is checked, not only the
            // picked ends.
            foreach (Connector end in new[] { fromId, 117 }.SelectMany(id => host.Get<MEPCurve>(id).ConnectorManager.Connectors.Cast<Connector>()))
            {
                Assert.All(route.Where(c => c.GetEndPoint(0).IsAlmostEqualTo(end.Origin) || c.GetEndPoint(1).IsAlmostEqualTo(end.Origin)),
                    c => Assert.True(c.GetEndPoint(0).Add(c.GetEndPoint(1)).Subtract(end.Origin.Multiply(2)).DotProduct(end.CoordinateSystem.BasisZ) > -1e-9));
            }
        }
    }
}
