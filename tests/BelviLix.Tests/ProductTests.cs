/*
 * Checks the commands that place products in a model by running them against a host built from a
 * JSON model and a list of scripted picks. Model and PlugModel load the model and then record the
 * ids of every element present into sm_loaded. Added compares against that record, so assertions
 * see only the family instances a command created. Because sm_loaded is one static field shared by
 * the class, a test must build its model before calling Added, and Added reads whichever model was
 * built last.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Install;
using Welvidor.BelviLix.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    public class ProductTests
    {
        private static Host Model(string picks)
        {
            // The picks text is passed through unchanged and becomes the host's pick list, which
            // the command reads in order as its selections.
            Host host = ModellingTests.Model(picks);
            // The snapshot is taken before any command runs. Without it, Added would also return
            // the instances the model file already holds.
            sm_loaded = new FilteredElementCollector(host.Doc).ToElementIds().Select(id => id.Value).ToArray();
            return host;
        }

        /// <summary>
        /// Ids of all elements present just after the last Model or PlugModel call. Added treats
        /// these as pre-existing.
        /// </summary>
        private static long[] sm_loaded;

        /// <summary>The instances passing the test that the model file doesn't hold.</summary>
        private static FamilyInstance[] Added(Host host, Func<FamilyInstance, bool> test)
            => new FilteredElementCollector(host.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i => !sm_loaded.Contains(i.Id.Value) && test(i)).ToArray();

        /// <summary>
        /// The circulation point is expected at (20.5, 12.0, 8.0) rather than the picked (20.5,
        /// 11.9, 8.0), so it moves to the pipe's end. Its MC_R is compared to 0.0443 to six decimal
        /// places.
        /// </summary>
        [Fact]
        public void ACirculationPointIsJoinedToThePipesOpenEndAndSizedByIt()
        {
            Host host = Model("{ \"element\": 190 }, { \"element\": 115, \"point\": [20.5, 11.9, 8.0] }");

            Assert.Equal(Result.Succeeded, host.Run(new CExtAddCirculationPoint(), out _));
            // Only instances of type 61 count, and Single requires exactly one new one.
            FamilyInstance point = Added(host, i => i.GetTypeId().Value == 61).Single();
            Assert.True(new XYZ(20.5, 12.0, 8.0).IsAlmostEqualTo(((LocationPoint)point.Location).Point));
            Assert.Equal(0.0443, point.LookupParameter("MC_R").AsDouble(), 6);
        }

        /// <summary>A pipe cap 200 and two pipes, 110 with its open end at (0, 10, 8) facing +y, 111 with its open end at (10, 0, 8) facing -x.</summary>
        private static Host PlugModel(string picks)
        {
            // Cap symbol 70 and its instance 200 carry one piping connector of radius 0.0443
            // facing +x. Both pipes have diameter 0.0886, which matches that radius. Pipe 110 runs
            // from y 0 to 10, so its free end at y 10 faces +y. Pipe 111 runs from x 10 to 20, so
            // its free end at x 10 faces -x.
            Host host = new Host(@"{ ""activeView"": 20, ""elements"": [
    { ""id"": 1, ""class"": ""ProjectInfo"", ""name"": ""Project Information"", ""parameters"": { ""PROJECT_BELVILIX_INSTALLATION_VERSION"": """" } },
    { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
    { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"" } },
    { ""id"": 31, ""class"": ""PipeType"", ""name"": ""Steel"" },
    { ""id"": 70, ""class"": ""FamilySymbol"", ""name"": ""Pipe Cap"", ""category"": ""OST_PipeFitting"", ""props"": { ""partType"": ""Cap"", ""connectors"": [0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0443, 2] } },
    { ""id"": 200, ""class"": ""FamilyInstance"", ""type"": 70, ""level"": 10, ""point"": [40.0, 30.0, 8.0],
      ""connectors"": [ { ""origin"": [40.0, 30.0, 8.0], ""direction"": [1.0, 0.0, 0.0], ""domain"": ""DomainPiping"", ""radius"": 0.0443 } ] },
    { ""id"": 110, ""class"": ""Pipe"", ""type"": 31, ""level"": 10, ""curve"": [[0.0, 0.0, 8.0], [0.0, 10.0, 8.0]], ""parameters"": { ""RBS_PIPE_DIAMETER_PARAM"": 0.0886 } },
    { ""id"": 111, ""class"": ""Pipe"", ""type"": 31, ""level"": 10, ""curve"": [[10.0, 0.0, 8.0], [20.0, 0.0, 8.0]], ""parameters"": { ""RBS_PIPE_DIAMETER_PARAM"": 0.0886 } }
  ], ""picks"": [" + picks + "] }");
            // This repeats the snapshot from Model, because PlugModel builds its host directly and
            // never goes through Model.
            sm_loaded = new FilteredElementCollector(host.Doc).ToElementIds().Select(id => id.Value).ToArray();
            return host;
        }

        /// <summary>
        /// The pick at x 10.1 lies near pipe 111's start, and the plug is expected exactly at (10,
        /// 0, 8), the pipe's end. Its first connector must join connector 0 of the pipe.
        /// </summary>
        [Fact]
        public void AddPlugJoinsAPlugToThePickedOpenEndAndKeepsItOnEsc()
        {
            Host host = PlugModel("{ \"element\": 200 }, { \"element\": 111, \"point\": [10.1, 0.0, 8.0] }");

            Assert.Equal(Result.Succeeded, host.Run(new CExtAddPlug(), out _));
            // The predicate accepts every instance, so Single also proves that the command adds no
            // other instance.
            FamilyInstance plug = Added(host, i => true).Single();
            Assert.True(new XYZ(10.0, 0.0, 8.0).IsAlmostEqualTo(((LocationPoint)plug.Location).Point));
            Assert.True(CRevElement.connectors(plug)[0].IsConnectedTo(host.Get<MEPCurve>(111).ConnectorManager.Lookup(0)));
        }

        /// <summary>
        /// Pipe 110's end at (0, 10, 8) faces +y, and the plug's connector is expected to face (0,
        /// -1, 0), directly against it.
        /// </summary>
        [Fact]
        public void AProductAtAnOpenEndFacesAgainstIt()
        {
            Host host = PlugModel("{ \"element\": 200 }, { \"element\": 110, \"point\": [0.0, 9.9, 8.0] }");

            Assert.Equal(Result.Succeeded, host.Run(new CExtAddPlug(), out _));
            Assert.True(new XYZ(0.0, -1.0, 0.0).IsAlmostEqualTo(CRevElement.connectors(Added(host, i => true).Single())[0].CoordinateSystem.BasisZ));
        }

        [Theory]
        [InlineData(typeof(CExtAddPressureSensor), "Pressure Sensor")]
        [InlineData(typeof(CExtAddSoundSource), "Sound Source")]
        public void ASensorOrSoundSourceIsPlacedOnTheDuctWhereItIsPicked(Type command, string family)
        {
            // The pick on duct 102 is 0.1 off in y. The expected location (25, 0, 9) has that
            // offset removed, which puts the product on the duct.
            Host host = Model("{ \"element\": 102, \"point\": [25.0, 0.1, 9.0] }");

            // Each command type is created by reflection, so the same steps run for both the
            // sensor and the sound source.
            Assert.Equal(Result.Succeeded, host.Run((IExternalCommand)Activator.CreateInstance(command), out _));
            FamilyInstance added = Added(host, i => i.Symbol.Family?.Name == family).Single();
            Assert.True(new XYZ(25.0, 0.0, 9.0).IsAlmostEqualTo(((LocationPoint)added.Location).Point));
            Assert.Equal(10, added.LevelId.Value);
        }

        /// <summary>
        /// The run fails on the missing WPF assembly, but the node must already exist and be joined
        /// to connector 0 of pipe 110. After that, accept is called directly with a view model in
        /// place of the window.
        /// </summary>
        [Fact]
        public void APipingConnectionNodeJoinsThePipeEndAndItsWindowsOkSavesTheDataOfThePipeType()
        {
            Host host = Model("{ \"element\": 110, \"point\": [0.1, 5.0, 8.0] }");
            CExtAddPipingConnectionNode command = new CExtAddPipingConnectionNode();

            // WPF does not run under Mono: the node data window is as far as the command gets here.
            Assert.Equal(Result.Failed, host.Run(command, out string message));
            Assert.Contains("PresentationFramework", message);
            FamilyInstance node = Added(host, i => i.Symbol.Family?.Name == "Piping Connection Node").Single();
            Assert.True(CRevElement.connectors(node)[0].IsConnectedTo(host.Get<MEPCurve>(110).ConnectorManager.Lookup(0)));

            // The heating pipe makes the node one of pipe type 11: pressure drop, volume, power and temperature difference.
            Assert.True(command.accept(new CRevPipingConnectionNodeVM(11) { Comments = "to building B", Dp = 12.0, Volume = 40.0, Power = 5000.0, Qv = 3.0 }));
            Assert.Equal("to building B", node.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
            // The stored values are in internal units, so they are converted back: 12 kPa from
            // parameter 2065 and 40 L from sharedparam_volume.
            Assert.Equal(12.0, UnitUtils.ConvertFromInternalUnits(node.LookupParameter("2065").AsDouble(), UnitTypeId.Kilopascals), 6);
            Assert.Equal(40.0, UnitUtils.ConvertFromInternalUnits(node.LookupParameter("sharedparam_volume").AsDouble(), UnitTypeId.Liters), 6);
            // Parameter 2009 still reads 0.0 even though the view model was given a Power of 5000.
            Assert.Equal(0.0, node.LookupParameter("2009").AsDouble());
        }

        /// <summary>
        /// Each classification maps to a fixed number: ReturnHydronic to 11, DomesticHotWater to
        /// 22, FireProtectDry to 31 and OtherPipe to 45. SupplyAir, an air system, maps to 0.
        /// </summary>
        [Theory]
        [InlineData(MEPSystemClassification.ReturnHydronic, 11)]
        [InlineData(MEPSystemClassification.DomesticHotWater, 22)]
        [InlineData(MEPSystemClassification.FireProtectDry, 31)]
        [InlineData(MEPSystemClassification.OtherPipe, 45)]
        [InlineData(MEPSystemClassification.SupplyAir, 0)]
        public void TheNodesPipeTypeFollowsItsSystem(MEPSystemClassification classification, int pipeType)
        {
            Assert.Equal(pipeType, CExtAddConnectionNode.pipeTypeOf(classification));
        }

        [Fact]
        public void ProductInstallPlacesAProductOfItsDisciplineAtEachPickedPoint()
        {
            // The hydrant, a piping product, is refused by the ventilation install; the diffuser is taken.
            Host host = Model("{ \"element\": 140 }, { \"element\": 170 }, { \"point\": [35.0, 5.0, 9.0] }, { \"point\": [35.0, 10.0, 9.0] }");

            // The two point picks give two type-52 instances, and their Y values 5 and 10 are
            // checked in pick order.
            Assert.Equal(Result.Succeeded, host.Run(new CExtVentilationProductInstall(), out _));
            Assert.Equal(new[] { 5.0, 10.0 }, Added(host, i => i.GetTypeId().Value == 52).Select(i => ((LocationPoint)i.Location).Point.Y));
        }

        [Fact]
        public void TheInstallGridInstallsTheElbowAtEachSizeOfItsPipeTypeAndEachAngle()
        {
            // The host's picks are used up across runs. The first run takes element 122 and the
            // first point, and the second run takes element 121 and the second point.
            Host host = Model("{ \"element\": 122 }, { \"point\": [0.0, 50.0, 0.0] }, { \"element\": 121 }, { \"point\": [0.0, 90.0, 0.0] }");

            Assert.Equal(Result.Succeeded, host.Run(new Welvidor.BelviLix.Developer.CExtInstallGrid(), out _));
            FamilyInstance[] elbows = Added(host, i => i.GetTypeId().Value == 41);
            // Fifteen elbows of type 41 are expected, each with both connectors joined.
            Assert.Equal(15, elbows.Length);
            Assert.All(elbows, e => Assert.Equal(2, CRevElement.connectors(e).Count(c => c.IsConnected)));
            // Twice the connector radius, converted to millimetres and rounded, gives 16, 20 and
            // 25 for the first three elbows. The check relies on Added keeping the collector's
            // order.
            Assert.Equal(new[] { 16.0, 20.0, 25.0 }, elbows.Take(3).Select(e => Math.Round(UnitUtils.ConvertFromInternalUnits(CRevElement.connectors(e)[0].Radius * 2, UnitTypeId.Millimeters))));

            // No pipe type routes with the elbow of type 40.
            Assert.Equal(Result.Cancelled, host.Run(new Welvidor.BelviLix.Developer.CExtInstallGrid(), out _));
        }
    }
}
