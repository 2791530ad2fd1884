/*
 * Runs the add-in's modelling commands against the host example's models and checks what they
 * leave in the document: elements deleted or added, types changed, parameters written and
 * connector joins. Model loads a JSON model and swaps in the selection and picks, so each test
 * decides what the command's prompts get back. Run executes a command through the Host, and Joined
 * checks connectivity through connector references. Each test builds its own Host, so no document
 * state passes from one test to the next.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class ModellingTests
    {
        /// <summary>
        /// The host example's modelling model: a heating network (pipe 110, tee 120, run 111 to elbow 122, branch
        /// pipe 112, elbow 121, pipe 113 to radiator 130), a fire hydrant 140, design areas 150 and 151, ducts 100
        /// and 101 end to end, VAV unit 160 feeding diffuser 170; with the picks and selection given.
        /// </summary>
        internal static Host Model(string picks, string selection = "", string model = "modelling-model.json")
        {
            // The path climbs from the test output folder to the repository's examples/RevitHost
            // folder, where the model JSON files are kept.
            string json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost/" + model));
            // Everything from the first "picks" key onward is cut away and replaced with the given
            // selection, the picks and the closing brace, so the file must contain that key and
            // whatever follows it is dropped; picks is a comma-separated list of JSON objects, for
            // example "{ \"element\": 122 }, { \"elements\": [121] }".
            return new Host(json.Substring(0, json.IndexOf("\"picks\"")) + "\"selection\": [" + selection + "], \"picks\": [" + picks + "] }");
        }

        /// <summary>
        /// The message is discarded; a test that needs the message calls host.Run directly.
        /// </summary>
        private static Result Run<T>(Host host) where T : IExternalCommand, new() => host.Run(new T(), out _);

        /// <summary>
        /// True when some connector of a has a reference owned by b; a and b joined only through a
        /// fitting between them do not count.
        /// </summary>
        private static bool Joined(Element a, Element b) => CRevElement.connectors(a).Any(c => c.AllRefs.Cast<Connector>().Any(o => o.Owner.Id == b.Id));

        [Fact]
        public void RigidToFlexReplacesThePipeWithAFlexPipeJoinedWhereItWas()
        {
            // A single pick chooses pipe 113, which runs between elbow 121 and radiator 130.
            Host host = Model("{ \"elements\": [113] }");

            Assert.Equal(Result.Succeeded, Run<CExtRigidToFlexPipe>(host));
            FlexPipe flex = new FilteredElementCollector(host.Doc).OfClass(typeof(FlexPipe)).Cast<FlexPipe>().Single();
            // The rigid pipe is gone and exactly one flex pipe takes its place, joined to both
            // neighbours; its diameter is compared in internal units to six places.
            Assert.Null(host.Get<Element>(113));
            Assert.Equal(0.0656, flex.Diameter, 6);
            Assert.True(Joined(flex, host.Get<Element>(121)) && Joined(flex, host.Get<Element>(130)));
        }

        [Fact]
        public void RigidToFlexMakesATemporary3DViewWhereThereIsNone()
        {
            Host host = Model("{ \"elements\": [113] }");
            using (Transaction t = new Transaction(host.Doc, "no 3D view"))
            {
                t.Start();
                // Deleting element 22 leaves the model without a 3D view, as the transaction name
                // says, so the command has to make a temporary one.
                host.Doc.Delete(new ElementId(22));
                t.Commit();
            }

            Assert.Equal(Result.Succeeded, Run<CExtRigidToFlexPipe>(host));
            Assert.Single(new FilteredElementCollector(host.Doc).OfClass(typeof(FlexPipe)));
        }

        [Fact]
        public void BendSymbolsMarkEachElbowOnceAndGoAgain()
        {
            Host host = Model("");
            Func<FamilyInstance[]> symbols = () => new FilteredElementCollector(host.Doc, host.Doc.ActiveView.Id).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i => i.ViewSpecific).ToArray();

            Run<CExtAddBendSymbols>(host);
            // The command runs twice; the second run must add no symbol to an elbow that already
            // has one.
            Run<CExtAddBendSymbols>(host);
            // The active view holds two view-specific symbols, one per elbow, found at y 12.5 and
            // 5.0 in collector order.
            Assert.Equal(new[] { 12.5, 5.0 }, symbols().Select(s => ((LocationPoint)s.Location).Point.Y));
            Assert.Equal(Result.Succeeded, Run<CExtRemoveBendSymbols>(host));
            Assert.Empty(symbols());
        }

        [Fact]
        public void BendChangerGivesThePickedBendsTheFirstOnesType()
        {
            // A single pick of elbow 122 gives the type, and a second, multiple pick chooses 121
            // to receive it.
            Host host = Model("{ \"element\": 122 }, { \"elements\": [121] }");

            Assert.Equal(Result.Succeeded, Run<CExtBendChanger>(host));
            // Element 121 still exists and now carries type id 41.
            Assert.Equal(41, host.Get<Element>(121).GetTypeId().Value);
        }

        [Fact]
        public void AFireHydrantIsCountedUnderItsSizeInEachDesignArea()
        {
            // The hydrant is picked first, then both design areas.
            Host host = Model("{ \"element\": 140 }, { \"elements\": [150, 151] }");

            Assert.Equal(Result.Succeeded, Run<CExtAddFireHydrantToDesignAreas>(host));
            // After the run the two areas' counts under the 45 size parameter read 1 and 2.
            Assert.Equal(new[] { 1, 2 }, new[] { 150, 151 }.Select(id => host.Get<Element>(id).LookupParameter("sharedparam_fire_hydrants_45").AsInteger()));
            // The 25 size count of area 150 stays at 0, so only the count for the hydrant's own
            // size changes.
            Assert.Equal(0, host.Get<Element>(150).LookupParameter("sharedparam_fire_hydrants_25").AsInteger());
        }

        [Fact]
        public void ResetNodeNumberClearsTheWholeNetworkOfTheSelection()
        {
            // No picks are given; the selection holds pipe 110 alone.
            Host host = Model("", "110");

            Assert.Equal(Result.Succeeded, Run<CExtResetNodeNumber>(host));
            // Pipe 121 and radiator 130 lie on the branch beyond tee 120, so the reset walks the
            // whole connected network and not just the selected pipe.
            Assert.All(new[] { 110, 120, 121, 130 }, id => Assert.Equal(0, host.Get<Element>(id).LookupParameter("sharedparam_node_number").AsInteger()));
        }

        [Fact]
        public void CopyBranchCopiesWhatLiesBeyondThePickedStartToThePickedPoint()
        {
            // The first pick is branch pipe 112 at a point on it; the second pick is the point
            // where the copy should start.
            Host host = Model("{ \"element\": 112, \"point\": [10.5, 5.6, 8.0] }, { \"point\": [30.5, 5.5, 8.0] }");
            int before = new FilteredElementCollector(host.Doc).GetElementCount();

            Assert.Equal(Result.Succeeded, Run<CExtCopyBranch>(host));
            Element[] copies = host.UIApp.ActiveUIDocument.Selection.GetElementIds().Select(host.Doc.GetElement).ToArray();
            // Four new elements appear, as many as EraseBranch removes from the same branch.
            Assert.Equal(before + 4, new FilteredElementCollector(host.Doc).GetElementCount());
            // The command selects the copies, and the first selected copy starts at the picked
            // target point.
            Assert.True(new XYZ(30.5, 5.5, 8.0).IsAlmostEqualTo(((LocationCurve)copies[0].Location).Curve.GetEndPoint(0)));
            // The copies are joined to each other, and the original branch stays joined to tee
            // 120.
            Assert.True(Joined(copies[0], copies[1]) && Joined(host.Get<Element>(112), host.Get<Element>(120)));
        }

        [Fact]
        public void EraseBranchLeavesTheMainAsItWas()
        {
            Host host = Model("{ \"element\": 112, \"point\": [10.5, 5.6, 8.0] }");

            Assert.Equal(Result.Succeeded, Run<CExtEraseBranch>(host));
            // The branch from pipe 112 to radiator 130 is deleted, while pipe 110, tee 120 and run
            // 111 remain joined through the tee.
            Assert.All(new[] { 112, 121, 113, 130 }, id => Assert.Null(host.Get<Element>(id)));
            Assert.True(Joined(host.Get<Element>(110), host.Get<Element>(120)) && Joined(host.Get<Element>(120), host.Get<Element>(111)));
        }

        [Fact]
        public void DuctToUnionJoinsDuctsThatMeetWithAUnion()
        {
            // Ducts 100 and 101 meet end to end, and both are chosen.
            Host host = Model("{ \"elements\": [100, 101] }");

            Assert.Equal(Result.Succeeded, Run<CExtDuctToUnion>(host));
            FamilyInstance union = new FilteredElementCollector(host.Doc).OfCategory(BuiltInCategory.OST_DuctFitting).OfType<FamilyInstance>().Single();
            Assert.Equal(43, union.GetTypeId().Value);
            // The union, of type 43, now stands between the ducts: each duct joins the union, and
            // the ducts no longer join each other.
            Assert.True(Joined(union, host.Get<Element>(100)) && Joined(union, host.Get<Element>(101)) && !Joined(host.Get<Element>(100), host.Get<Element>(101)));
        }

        [Fact]
        public void DuctToUnionLeavesADuctThatWasNotChosen()
        {
            Host host = Model("{ \"elements\": [101] }");

            Assert.Equal(Result.Succeeded, Run<CExtDuctToUnion>(host));
            // With only 101 chosen, no union is added and the direct join between the ducts
            // remains.
            Assert.True(Joined(host.Get<Element>(100), host.Get<Element>(101)));
        }

        [Fact]
        public void VavZonesGiveTheTerminalsTheirUnitAndTheUnitTheirFlow()
        {
            Host host = Model("");

            // No picks are given; the command finds the VAV unit and its terminals in the model
            // itself.
            Assert.Equal(Result.Succeeded, Run<CExtVAVZones>(host));
            Assert.Equal("VAV-1", host.Get<Element>(170).LookupParameter("sharedparam_vav_zone").AsString());
            // The unit's flow is read in internal units and compared to six places.
            Assert.Equal(3.5315, host.Get<Element>(160).LookupParameter("sharedparam_flow").AsDouble(), 6);
        }

        [Fact]
        public void TheProductModelUpdaterGivesGenericDuctsAProductType()
        {
            Host host = Model("");

            Assert.Equal(Result.Succeeded, Run<CExtDuctProductionModelUpdaterNew>(host));
            // Ducts 100, 101 and 102 all end up with product type 35.
            Assert.All(new[] { 100, 101, 102 }, id => Assert.Equal(35, host.Get<Element>(id).GetTypeId().Value));
        }

        [Theory]
        [InlineData(typeof(CExtDuctLineDrawing), "Duct Line")]
        [InlineData(typeof(CExtPipeLineDrawing), "Pipe Line")]
        [InlineData(typeof(CExtWireLineDrawing), "Wire Line")]
        public void ALineDrawingCommandLoadsItsLineFamilyAndReachesItsWindow(Type command, string family)
        {
            Host host = Model("");

            // WPF does not run under Mono: the line type window is as far as the command gets here. The window type,
            // met first in the override's signature, would fail the command's own load; the host's start-up meets it before.
            try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CExtLineDrawing).Assembly.GetType("Welvidor.BelviLix.GUI.Views.LineDrawingWindow").TypeHandle); } catch (Exception) { }
            // The command fails and names the WPF assembly in its message, but by then it has
            // already loaded its line family.
            Assert.Equal(Result.Failed, host.Run((IExternalCommand)Activator.CreateInstance(command), out string message));
            Assert.Contains("PresentationFramework", message);
            // Exactly one family has a symbol carrying the "<family> Type" parameter, for example
            // "Duct Line Type".
            Assert.Single(Welvidor.BelviLix.Features.Common.LineDrawing.families(host.Doc, s => s.LookupParameter(family + " Type") != null));
        }

        [Fact]
        public void TheChosenLineTypeIsDrawnFromPointToPointUntilEsc()
        {
            Host host = Model("{ \"point\": [0, 0, 0] }, { \"point\": [10, 0, 0] }, { \"point\": [10, 5, 0] }");
            // The Duct Line family is loaded in its own committed transaction before the view
            // model is built, so that LineDrawing.families can find it.
            using (Transaction t = new Transaction(host.Doc, "load"))
            {
                t.Start();
                CRevModellingUtil.family(host.Doc, "Duct Line");
                t.Commit();
            }
            var families = Welvidor.BelviLix.Features.Common.LineDrawing.families(host.Doc, s => s.LookupParameter("Duct Line Type") != null);
            var vm = new Welvidor.BelviLix.ViewModels.CRevDuctLineDrawingVM(host.Doc, families);

            // Three picked points give two segments: 10 along x, then 5 along y. After the last
            // pick, draw returns the count of lines drawn, which is 2.
            Assert.Equal(2, Welvidor.BelviLix.Features.Common.LineDrawing.draw(host.UIApp.ActiveUIDocument, vm.selectedFamilySymbol));
            FamilyInstance[] lines = new FilteredElementCollector(host.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i => i.GetTypeId() == vm.selectedFamilySymbol.Id).ToArray();
            Assert.Equal(new[] { 10.0, 5.0 }, lines.Select(l => ((LocationCurve)l.Location).Curve.Length));
            // Every line is view-specific and owned by the active view.
            Assert.All(lines, l => Assert.Equal(host.Doc.ActiveView.Id, l.OwnerViewId));
        }
    }
}
