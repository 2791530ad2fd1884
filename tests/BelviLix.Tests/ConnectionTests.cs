/*
 * Tests the duct connection feature against the connection model: the command up to its window,
 * the native route wizard, drawing tees, taps and transitions, reducer spacing, the window's view
 * model, and settings stored in the document. Each Revit test loads a fresh host from the model
 * JSON, so no test sees another's changes. The route test works on unmanaged wizard and host
 * arrays through pointers, builds the inputs, reads the routes back as flat coordinate arrays, and
 * frees what it created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Common.Data;
using Welvidor.BelviLix.Common.Data.Serialization;
using Welvidor.BelviLix.Features.Common.Data;
using Welvidor.BelviLix.Features.Common.Utils;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Common;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The duct connection on the host example's connection model: round ducts 100 (0 to 30 ft along x) and 101
    /// (40 to 50 ft) at 9 ft, diffusers 200 (10, 4), 201 (20, -4) of 250 mm and 202 (35, 3) of 160 mm at 8 ft facing up.
    /// </summary>
    public unsafe class ConnectionTests
    {
        /// <summary>
        /// Loads the shared connection model with the given picks as the scripted selection; the
        /// empty second argument is passed through to the modelling tests' loader unchanged.
        /// </summary>
        private static Host Model(string picks) => ModellingTests.Model(picks, "", "connection-model.json");

        /// <summary>
        /// Reads end 0 or 1 of an element's location curve; it throws if the element's location is
        /// not a LocationCurve.
        /// </summary>
        private static XYZ End(Element curve, int end) => ((LocationCurve)curve.Location).Curve.GetEndPoint(end);

        [Fact]
        public void TheDuctConnectionPicksTheDeviceAndTheDuctAndStopsAtItsWindow()
        {
            Host host = Model("{ \"element\": 200 }, { \"element\": 100, \"point\": [15.0, 0.0, 9.0] }");
            // Counts every element before the run, so that the last assert can show the failed
            // command left the document unchanged.
            int before = new FilteredElementCollector(host.Doc).ToElementIds().Count;

            // WPF does not run under Mono: the device connection window is as far as the command gets here. The command's
            // type is named, so that it is set up after the host has set up the tool window, not when this method is compiled.
            Type command = typeof(CRevDeviceConnection).Assembly.GetType("Welvidor.BelviLix.CExtDuctConnection");
            // The run fails, and its message names the WPF assembly that could not load, which
            // shows the command got as far as opening its window.
            Assert.Equal(Result.Failed, host.Run((IExternalCommand)Activator.CreateInstance(command), out string message));
            Assert.Contains("PresentationFramework", message);
            // No picks are left queued, so a further point pick is cancelled, which shows the
            // command took both scripted picks.
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => host.UIApp.ActiveUIDocument.Selection.PickPoint());
            Assert.Equal(before, new FilteredElementCollector(host.Doc).ToElementIds().Count);
        }

        /// <summary>
        /// Builds a host array whose item 0 is the terminal (the duct line) and whose later items
        /// are the devices, each pointing at that terminal, then routes them and flattens each
        /// route's 12 numbers (four points of x, y, z) rounded to 6 places. A route array with no
        /// items gives an empty result.
        /// </summary>
        private static double[] Route(CScRouteToTerminalDecorator* wizard, double angle, bool junction, double reducer, double[] terminal, params double[][] devices)
        {
            // One slot for the terminal plus one for each device, so the increments below never go
            // past the capacity asked for.
            CConnectionHostArray* hosts = CConnectionHostArray.create(devices.Length + 1);
            CConnectionHost* target = hosts->itemAs(hosts->CObjArray.numberOfItems++);
            target->kind = CConnectionHost.hostTypeKinds.CONNECT_SELECTED_CURVE_PART;
            // Each line is six numbers, two points: for a duct its start and end, for an open end
            // the end point and a point back along the duct, for a device its connector and a
            // point along its facing.
            for (int k = 0; k < 6; k++) target->line[k] = terminal[k];
            foreach (double[] device in devices)
            {
                CConnectionHost* host = hosts->itemAs(hosts->CObjArray.numberOfItems++);
                // The id is the item count after the increment, one more than the device's own
                // index.
                host->hostId = hosts->CObjArray.numberOfItems;
                for (int k = 0; k < 6; k++) host->line[k] = device[k];
                host->connectionHost = target;
            }
            CRouteSettings settings = new CRouteSettings { angle = angle, junction = junction, reducerSpace = reducer };
            CRouteArray* routes = CRouteWizard.route(&wizard->CRouteWizard, hosts, &settings);
            double[] points = Enumerable.Range(0, routes->numberOfItems * 12).Select(i => Math.Round(routes->items[i / 12].points[i % 12], 6)).ToArray();
            // Only the host array is deleted here; the routes belong to the wizard and are cleared
            // with it in the caller.
            CConnectionHostArray.delete(hosts);
            return points;
        }

        [Fact]
        public void TheRouteJoinsTheDuctsLineAtTheAngleOrRunsOnFromItsOpenEndKeepingTheReducerSpace()
        {
            CScRouteToTerminalDecorator* wizard = CScRouteToTerminalDecorator.create();
            // The device lines point up (z from 8 to 9), and the open end's line points back along
            // duct 101 toward x = 39.
            double[] duct = { 0, 0, 9, 30, 0, 9 }, device = { 10, 4, 8, 10, 4, 9 }, end = { 40, 0, 9, 39, 0, 9 }, endDevice = { 35, 3, 8, 35, 3, 9 };
            try
            {
                // Into the line at a right angle beside the device, or back along the line by the lateral distance at 45 degrees.
                Assert.Equal(new double[] { 10, 0, 9, 10, 0, 9, 10, 4, 9, 10, 4, 8 }, Route(wizard, 90, true, 0, duct, device));
                // At 45 degrees the junction sits back along the duct by the device's 4 ft lateral
                // offset: 10 − 4 = 6.
                Assert.Equal(new double[] { 6, 0, 9, 6, 0, 9, 10, 4, 9, 10, 4, 8 }, Route(wizard, 45, true, 0, duct, device));
                // From the open end: on along it, then by the angle to the device's axis; not nearer than the reducer space.
                Assert.Equal(new double[] { 40, 0, 9, 35, 0, 9, 35, 3, 9, 35, 3, 8 }, Route(wizard, 90, false, 0.5, end, endDevice));
                // At 45 degrees the turn comes 3 ft (the lateral offset) before the device's x: 35
                // + 3 = 38, which leaves 2 ft of straight run from the open end at 40, more than
                // the 0.5 ft reducer space.
                Assert.Equal(new double[] { 40, 0, 9, 38, 0, 9, 35, 3, 9, 35, 3, 8 }, Route(wizard, 45, false, 0.5, end, endDevice));
                // With 2.5 ft of reducer space the 2 ft straight run from 40 to 38 is too short,
                // so no route is returned.
                Assert.Empty(Route(wizard, 45, false, 2.5, end, endDevice));
                // A junction beyond the duct's start, or a device facing away, gets no route; the decorator routes one device.
                Assert.Empty(Route(wizard, 15, true, 0, duct, device));
                Assert.Empty(Route(wizard, 90, true, 0, duct, new double[] { 10, 4, 8, 10, 4, 7 }));
                Assert.Equal(12, Route(wizard, 90, true, 0, duct, device, new double[] { 20, -4, 8, 20, -4, 9 }).Length);
            }
            finally
            {
                // Clears the routes in the finally block so they are freed even when an assert
                // above throws.
                Module1.clearWizardRouteArray(&wizard->CRouteWizard);
            }
            CScMultiTerminalWizard* multi = CScMultiTerminalWizard.create();
            // The multi-terminal wizard goes through the same helper and gives one 12-number route
            // for each of the two devices.
            Assert.Equal(24, Route((CScRouteToTerminalDecorator*)multi, 90, true, 0, duct, device, new double[] { 20, -4, 8, 20, -4, 9 }).Length);
            Module1.clearWizardRouteArray(&multi->CRouteWizard);
        }

        [Fact]
        public void AConnectionIsDrawnAtTheDevicesSizeWithElbowsIntoATeeOrATapOrThroughATransitionFromAnOpenEnd()
        {
            Host host = Model("");
            Duct main = host.Get<Duct>(100), open = host.Get<Duct>(101);
            // The device's first connector, looked up by element id.
            Func<long, Connector> device = id => CRevElement.connectors(host.Get<Element>(id))[0];
            List<Element> tee, tap, transition;
            using (Transaction t = new Transaction(host.Doc, "connect"))
            {
                t.Start();
                // A null connector and an invalid flex type: the branch joins the duct's line, and
                // every leg uses duct type 30.
                tee = CRevDeviceConnection.draw(new[] { new XYZ(10, 0, 9), new XYZ(10, 0, 9), new XYZ(10, 4, 9), new XYZ(10, 4, 8) }, device(200), main, null, new ElementId(30), ElementId.InvalidElementId, PreferredJunctionType.Tee);
                // The tee splits duct 100; the piece that still reaches x = 30 is the one the tap
                // is drawn on next.
                Duct rest = tee.OfType<Duct>().Single(d => End(d, 1).IsAlmostEqualTo(new XYZ(30, 0, 9)));
                // Type 32 is passed as the flex type, and the test expects the leg that reaches
                // the device to be a flex duct.
                tap = CRevDeviceConnection.draw(new[] { new XYZ(20, 0, 9), new XYZ(20, 0, 9), new XYZ(20, -4, 9), new XYZ(20, -4, 8) }, device(201), rest, null, new ElementId(30), new ElementId(32), PreferredJunctionType.Tap);
                // Passing duct 101's connector 0 starts the route from that open end, not from a
                // junction in the duct's line.
                transition = CRevDeviceConnection.draw(new[] { new XYZ(40, 0, 9), new XYZ(38, 0, 9), new XYZ(35, 3, 9), new XYZ(35, 3, 8) }, device(202), open, open.ConnectorManager.Lookup(0), new ElementId(30), ElementId.InvalidElementId, PreferredJunctionType.Tee);
                t.Commit();
            }
            // The tee splits the duct at the junction and joins both pieces and the branch; an elbow turns the branch down.
            Assert.True(End(main, 1).IsAlmostEqualTo(new XYZ(10, 0, 9)));
            FamilyInstance teeFitting = tee.OfType<FamilyInstance>().Single(f => f.Symbol.Name == "Duct Tee");
            Assert.Equal(3, CRevElement.connectors(teeFitting).Count(c => c.IsConnected));
            Assert.Single(tee, e => (e as FamilyInstance)?.Symbol.Name == "Duct Elbow");
            // 0.8202 ft is 250 mm, the device's size: the new round branch legs at x = 10 take the
            // device's size, not the duct's.
            Assert.All(tee.OfType<Duct>().Where(d => d.Id.Value > 101 && d.GetTypeId().Value == 30 && End(d, 0).X == 10), d => Assert.Equal(0.8202, d.Diameter, 6));
            Assert.True(device(200).IsConnected);
            // The tap joins the branch to the duct; its last leg to the device is a flex duct.
            Assert.Single(tap, e => (e as FamilyInstance)?.Symbol.Name == "Duct Tap");
            Assert.True(tap.OfType<FlexDuct>().Single().ConnectorManager.Lookup(1).IsConnectedTo(device(201)));
            // The 160 mm device needs a transition at the 250 mm duct's open end; the legs run on the route.
            Assert.True(CRevElement.connectors(transition.OfType<FamilyInstance>().Single(f => f.Symbol.Name == "Duct Transition")).All(c => c.IsConnected));
            // Leg lengths along the route: 40 to 38 is 2, (38, 0) to (35, 3) is √(3² + 3²) = √18,
            // and 9 to 8 down to the device is 1.
            Assert.Equal(new[] { 2.0, Math.Round(Math.Sqrt(18), 6), 1.0 }, transition.OfType<Duct>().Select(d => Math.Round(((LocationCurve)d.Location).Curve.Length, 6)));
            Assert.Equal(2, transition.Count(e => (e as FamilyInstance)?.Symbol.Name == "Duct Elbow"));
        }

        [Fact]
        public void ATeeThatSplitsTheDuctLeavesTheTapsBeyondItOnThePieceThatHoldsThem()
        {
            Host host = Model("");
            Duct main = host.Get<Duct>(100);
            Func<long, Connector> device = id => CRevElement.connectors(host.Get<Element>(id))[0];
            List<Element> tee;
            using (Transaction t = new Transaction(host.Doc, "connect"))
            {
                t.Start();
                // The tap is drawn first on the whole duct 100, so the tee drawn after it has to
                // split a duct that already holds a tap beyond x = 10.
                CRevDeviceConnection.draw(new[] { new XYZ(20, 0, 9), new XYZ(20, 0, 9), new XYZ(20, -4, 9), new XYZ(20, -4, 8) }, device(201), main, null, new ElementId(30), ElementId.InvalidElementId, PreferredJunctionType.Tap);
                tee = CRevDeviceConnection.draw(new[] { new XYZ(10, 0, 9), new XYZ(10, 0, 9), new XYZ(10, 4, 9), new XYZ(10, 4, 8) }, device(200), main, null, new ElementId(30), ElementId.InvalidElementId, PreferredJunctionType.Tee);
                t.Commit();
            }
            // Duct 100 ends at the tee at x = 10; the tap at x = 20 is on the piece beyond, joined to it and to its branch.
            Duct rest = tee.OfType<Duct>().Single(d => End(d, 1).IsAlmostEqualTo(new XYZ(30, 0, 9)));
            // The rest piece should hold exactly one curve connector, the one the tap sits on.
            Connector onRest = rest.ConnectorManager.Connectors.Cast<Connector>().Single(c => c.ConnectorType == ConnectorType.Curve);
            Assert.True(onRest.Origin.IsAlmostEqualTo(new XYZ(20, 0, 9)));
            // The fitting on the tap's curve connector still has every connector joined, so moving
            // it to the new piece kept the branch.
            Assert.All(CRevElement.connectors(onRest.AllRefs.Cast<Connector>().Single().Owner), c => Assert.True(c.IsConnected));
            // Duct 100, now ending at the tee, keeps no tap connector.
            Assert.DoesNotContain(main.ConnectorManager.Connectors.Cast<Connector>(), c => c.ConnectorType == ConnectorType.Curve);
        }

        [Fact]
        public void AReducerIsNeededBetweenOtherSizesAndTakesTheLengthOfTheTypesTransition()
        {
            Host host = Model("");
            // Device 200 is 250 mm and device 202 is 160 mm.
            CRevConnector large = new CRevConnector(CRevElement.connectors(host.Get<Element>(200))[0]), small = new CRevConnector(CRevElement.connectors(host.Get<Element>(202))[0]);
            Assert.True(large.isReducerNeededWith(small));
            // Against duct 100's end, which has the same size, no reducer is needed.
            Assert.False(large.isReducerNeededWith(new CRevConnector(host.Get<Duct>(100).ConnectorManager.Lookup(0))));
            DimensionData size = small.size;
            // 0.525 ft is the 160 mm diameter in feet, rounded to 6 places.
            Assert.Equal(0.525, size.diameter, 6);
            DimensionData wide = new DimensionData { width = 1.0, height = 0.5 };
            wide.Swap();
            Assert.Equal(new[] { 0.5, 1.0 }, new[] { wide.width, wide.height });

            // The round type's transition is 0.5 ft long; a type without one tapers by 15 degrees a side.
            CRevCurveElement duct = new CRevCurveElement(host.Get<Duct>(100));
            Assert.Equal(0.5, duct.curveType.maxReducerSpace(size, duct), 6);
            CRevDuctType rectangular = CRevDuctType.ductTypes(host.Doc, BuiltInCategory.OST_DuctCurves, ConnectorProfileType.Rectangular).Single();
            // No transition on the rectangular type: the width narrows from 1.0 to 0.5, so 0.25 a
            // side, over tan 15° (π/12), gives about 0.933 ft.
            Assert.Equal(0.25 / Math.Tan(Math.PI / 12), rectangular.maxReducerSpace(wide, new DimensionData { width = 1.0, height = 1.0 }), 6);
            Assert.Equal("Flex Round", CRevDuctType.ductTypes(host.Doc, BuiltInCategory.OST_FlexDuctCurves, ConnectorProfileType.Round).Single().curveType.Name);
        }

        [Fact]
        public void TheWindowKeepsTheChosenAngleWhileTheDevicesAllowItAndTellsItsChanges()
        {
            Host host = Model("");
            // The window data offers 30, 45 and 90 degrees and the one duct type 30, already
            // selected.
            var data = new DeviceConnectionModelData { Angles = new List<double> { 30, 45, 90 }, DuctTypes = new List<ElementType> { host.Get<ElementType>(30) }, SelectedDuctType = new ElementId(30) };
            var vm = new DeviceConnectionVM(data);
            int conf = 0, angle = 0, mode = 0;
            vm.ConfChanged += (s, e) => conf++;
            vm.AngleChanged += (s, e) => angle++;
            vm.SelectionModeChanged = o => mode++;
            // The angle starts at 90.
            Assert.Equal(90, vm.SelectedAngle);
            vm.SelectedAngle = 45;
            vm.UpdateAngleList(new List<double> { 15, 45 });
            // 45 is still offered, so the chosen angle stays.
            Assert.Equal(45, vm.SelectedAngle);
            vm.UpdateAngleList(new List<double> { 15, 30 });
            // 45 is gone, so the selection falls to 30, and this change counts as a second angle
            // change.
            Assert.Equal(30, vm.SelectedAngle);
            vm.JunctionType = PreferredJunctionType.Tap;
            vm.SelectedFlexDuctType = vm.FlexDuctTypes[0];
            vm.MultipleDevices = true;
            // The two angle changes count; of the other three setters, one raises a configuration
            // change and one a selection mode change.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { conf, angle, mode });
            Assert.Equal("Round Duct", vm.SelectedDuctType.Text1);
        }

        [Fact]
        public void TheToolsSettingsAreKeptInTheDocumentAndAFittingsNeighbourIsItsDuct()
        {
            Host host = Model("");
            // A document that has never saved these settings reads back null.
            Assert.Null(CRevConnectionUtils.readConnectionToolSettings(host.Doc, DataStorageNames.DeviceConnectionSettings));
            CRevConnectionUtils.saveConnectionToolSettings(host.Doc, DataStorageNames.DeviceConnectionSettings, new ConnectionToolSettings { ElbowAnglesDoubleList = new List<double> { 45, 90 } });
            Assert.Equal(new[] { 45.0, 90.0 }, CRevConnectionUtils.readConnectionToolSettings(host.Doc, DataStorageNames.DeviceConnectionSettings).ElbowAngles);

            FamilyInstance elbow;
            using (Transaction t = new Transaction(host.Doc, "elbow"))
            {
                t.Start();
                // A new segment at right angles from duct 101's end at (50, 0, 9), joined to 101
                // by an elbow.
                Duct next = (Duct)CRevModellingUtil.segment(host.Get<Duct>(101), new XYZ(50, 0, 9), new XYZ(50, 5, 9));
                elbow = host.Doc.Create.NewElbowFitting(host.Get<Duct>(101).ConnectorManager.Lookup(1), next.ConnectorManager.Lookup(0));
                t.Commit();
            }
            Assert.True(new CRevDetailedElement(elbow).isFitting() && !new CRevDetailedElement(host.Get<Element>(200)).isFitting());
            // The elbow's neighbouring curve is duct 101, whose end connector the elbow was made
            // on.
            Assert.Equal(101, CRevConnectionUtils.fittingNeighbourCurve(new CRevDetailedElement(elbow)).Id64);
        }
    }
}
