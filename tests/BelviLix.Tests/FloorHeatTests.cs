/*
 * Exercises the floor heat install at three levels: the native routines that lay a circuit's path
 * over a floor area, the coordinate system that moves points between a view and the model, and the
 * install's view model and manifold wrapper built from the host example's connection model and
 * dataset. Native objects come from create and must be released with delete, which the first test
 * does in a finally block so that a failed assertion still frees them. Points builds native point
 * arrays, and Path copies a laid path out into plain arrays that xUnit can compare.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>The floor heat install: manifold 300 of the host example's connection model, the dataset's circuit types.</summary>
    public unsafe class FloorHeatTests
    {
        /// <summary>
        /// Turns a flat x, y, x, y list into a native point array with z at 0, so 40 values give 20
        /// points; the caller owns the array and must delete it.
        /// </summary>
        private static CGmPointArray* Points(params double[] xy)
        {
            CGmPointArray* points = CGmPointArray.create();
            for (int i = 0; i < xy.Length; i += 2)
            {
                CGmPoint p;
                // GmPointInit fills the stack point and returns its address, which goes straight
                // to the append, so the same local serves every pair.
                Module1.GmPointArrayAppend(points, Module1.GmPointInit(&p, xy[i], xy[i + 1], 0));
            }
            return points;
        }

        /// <summary>
        /// Reads every point of the circuit's laid path in order as {x, y, z}; the first point is
        /// the supply and the last is the return.
        /// </summary>
        private static double[][] Path(CMrvFloorHeatCircuit* circuit)
            => Enumerable.Range(0, Module1.GmPointArrayCount(circuit->m_path)).Select(i => { CGmPoint p; Module1.GmPointArrayGetAt(circuit->m_path, &p, i); return new[] { p.m_x, p.m_y, p.m_z }; }).ToArray();

        [Fact]
        public void ACircuitMeandersOverTheAreaFromTheManifoldsSupplyAndReturnsAlongItsSide()
        {
            // The circuit is built from one tab-separated dataset line: code, system type, the
            // spacing that the view model shows, and floor thickness in millimetres.
            CMrvFloorHeatCircuit* circuit = CMrvFloorHeatCircuit.create("FH-150\tFH\t150\t50");
            // The area is a 1000 by 700 rectangle; small is a strip 200 wide, on which layout must
            // refuse to lay the circuit.
            CGmPointArray* area = Points(0, 0, 1000, 0, 1000, 700, 0, 700), small = Points(0, 0, 200, 0, 200, 700);
            CGmPoint supply, back;
            // Supply and return sit 500 to the left of the area at height 300, 50 apart in y, and
            // appear unchanged as the path's ends.
            Module1.GmPointInit(&supply, -500, 100, 300);
            Module1.GmPointInit(&back, -500, 50, 300);
            try
            {
                Assert.Equal(new object[] { "FH-150", "FH", 50 }, new object[] { CMrvFHCircuits.code(circuit), CMrvFHCircuits.systemType(circuit), CMrvFHCircuits.floorThickness_mm(circuit) });
                Assert.True(CMrvFloorHeatCircuit.layout(circuit, area, &supply, &back));
                double[][] path = Path(circuit);
                // 700 mm takes six rows (an even number) 116.7 mm apart, from the bottom, the manifold's side; the first
                // runs from a spacing and a half in on the left to half a spacing from the right, the next back.
                double c = 700.0 / 6;
                // Points 1 to 12 are the two ends of each of the six rows, points 13 to 18 are the
                // return leg, and the last point is the return connection.
                Assert.Equal(new[] { -500.0, 100, 300 }, path[0]);
                Func<double[], double[]> round = v => v.Select(d => Math.Round(d, 6)).ToArray();
                // Row 1 lies at y = c/2 ≈ 58.3 and runs from x = 1.5c ≈ 175 to 1000 − c/2 ≈ 941.7;
                // rounding to six places hides floating-point noise in these derived values.
                Assert.Equal(round(new[] { 1.5 * c, c / 2, 0 }), round(path[1]));
                Assert.Equal(round(new[] { 1000 - c / 2, c / 2, 0 }), round(path[2]));
                // Row 2 starts at the same x, one spacing higher at y = 1.5c ≈ 175, so the turn
                // stays at the right edge.
                Assert.Equal(round(new[] { 1000 - c / 2, 1.5 * c, 0 }), round(path[3]));
                // Point 12 ends the sixth row at y = 5.5c ≈ 641.7, back on the left at x = 1.5c,
                // which leaves the strip x < c free for the return leg.
                Assert.Equal(1.5 * c, path[12][0], 6);
                Assert.Equal(5.5 * c, path[12][1], 6);
                // The return runs half a spacing in along the left side, from the last row down to the first, to the manifold.
                Assert.All(path.Skip(13).Take(6), p => Assert.Equal(c / 2, p[0], 6));
                Assert.Equal(c / 2, path[18][1], 6);
                Assert.Equal(new[] { -500.0, 50, 300 }, path.Last());
                // The same circuit is laid a second time; on the 200 mm strip layout returns
                // false.
                Assert.False(CMrvFloorHeatCircuit.layout(circuit, small, &supply, &back));
            }
            finally
            {
                // The circuit and both arrays are freed in finally; the stack points need no
                // freeing.
                CMrvFloorHeatCircuit.delete(circuit);
                CGmPointArray.delete(area);
                CGmPointArray.delete(small);
            }
        }

        [Fact]
        public void TheViewsCoordinateSystemTakesPointsThereAndBack()
        {
            CGmCoordSystem* cs = CGmCoordSystem.create();
            CGmPoint origin, p;
            CGmVector x, y;
            // The x axis (0, 2, 0) has length 2, but the results below show it is used as a unit
            // direction, and the third axis comes out as x × y = (0, 0, 1).
            Module1.GmCoordSystemSet(cs, Module1.GmPointInit(&origin, 1000, 0, 3000), Module1.GmVectorInit(&x, 0, 2, 0), Module1.GmVectorInit(&y, -1, 0, 0));
            Module1.GmPointToCoordSystem(Module1.GmPointInit(&p, 1000, 500, 3000), cs);
            // (1000, 500, 3000) lies 500 from the origin along +y, which is the local x axis, and
            // nowhere along −x or z, so it becomes (500, 0, 0) in place.
            Assert.Equal(new[] { 500.0, 0, 0 }, new[] { p.m_x, p.m_y, p.m_z });
            Module1.GmPointInit(&p, 10, 20, 30);
            Module1.GmPointFromCoordSystem(&p, cs);
            // Going back gives origin + 10·(0, 1, 0) + 20·(−1, 0, 0) + 30·(0, 0, 1) = (980, 10,
            // 3030).
            Assert.Equal(new[] { 980.0, 10, 3030 }, new[] { p.m_x, p.m_y, p.m_z });
            CGmCoordSystem.delete(cs);

            CGmPointArray* many = Points(Enumerable.Range(0, 40).Select(i => (double)i).ToArray());
            // The 40 values pair up into 20 points, so point 19 is (38, 39).
            Assert.Equal(20, Module1.GmPointArrayCount(many));
            Assert.Equal(38.0, Module1.GmPointArrayGetAt(many, &p, 19)->m_x);
            // Reading at index 20, one past the end, returns null instead of a point.
            Assert.True(Module1.GmPointArrayGetAt(many, &p, 20) == null);
            CGmPointArray.delete(many);
        }

        [Fact]
        public void TheDatasetsCircuitTypesAndTheManifoldsFreeSupplyAndReturn()
        {
            Host host = ModellingTests.Model("", "", "connection-model.json");
            CRevDocument rdoc = CRevDocument.get(host.Doc);
            // The circuit types are read from FloorHeatCircuits.txt in the dataset project's
            // folder, which is created if it is missing.
            string file = System.IO.Path.Combine(CMrvProject.folder(rdoc.datasetProject()), "FloorHeatCircuits.txt");
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            // The example file is extended with a zero-spacing type and a line without tabs, to
            // show which lines the install leaves out.
            File.WriteAllText(file, File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost/FloorHeatCircuits.txt")) + "FH-0\tFH\t0\t50\nbroken line\n");
            try
            {
                var vm = new CRevFloorHeatInstallVM(CMrvFHCircuits.read(rdoc.datasetProject()));
                // Only FH-150 and FH-200 reach the list; FH-0 and the broken line are dropped.
                Assert.Equal(new[] { "FH-150", "FH-200" }, vm.Circuits.Select(c => c.Text1));
                // Text2 is built from the type's system type, spacing and floor thickness.
                Assert.Equal("FH, spacing 200 mm, floor 60 mm", vm.Circuits[1].Text2);
                int changes = 0;
                vm.SelectionModeChanged = o => changes++;
                vm.PickRectangle = true;
                vm.PickRectangle = true;
                // Setting PickRectangle to the value it already holds raises no second
                // SelectionModeChanged, so two sets count as one change.
                Assert.Equal(1, changes);
            }
            finally
            {
                // The file is deleted in finally so the added lines do not reach other tests that
                // read the same dataset.
                File.Delete(file);
            }

            CRevFloorHeatManifold manifold = new CRevFloorHeatManifold(host.Get<FamilyInstance>(300));
            // The wrapper finds the supply and return connectors on family instance 300; their
            // origins differ in y, at 20.0 and 20.5 model units.
            Assert.Equal(new[] { 20.0, 20.5 }, new[] { manifold.supply.Origin.Y, manifold.returnConnector.Origin.Y });
            Assert.True(CRevFloorHeatManifold.isManifold(manifold.manifold));
            // Element 200 of the same model is not taken for a manifold.
            Assert.False(CRevFloorHeatManifold.isManifold(host.Get<Element>(200)));
        }
    }
}
