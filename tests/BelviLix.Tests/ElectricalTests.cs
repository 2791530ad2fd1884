/*
 * Tests the electrical commands and helpers: riser and ELV system diagrams, hiding conduits, cable
 * packet routes and connection lines, connection node links, tray effective sizes, and saved tray
 * filling sets. Each test builds a fresh host from JSON made by the Model helper, with the active
 * view and picks chosen per test. Diagram layout tests call the diagram builder directly and index
 * the resulting panels by name. The command tests run the command on the host and then read back
 * what it added to the view or the selection.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Electrical.Element;
using Welvidor.BelviLix.Electrical.RiserDiagram;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Electrical;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    public class ElectricalTests
    {
        /// <summary>
        /// Panel M feeds S1, S2 and S3, S3 feeds S31 and S32; X1, an other panel, feeds three
        /// detectors; S1's two circuits feed a socket each. Trays 510 and 511 join, 512 stands apart;
        /// conduits 540 and 541 make a cable packet.
        /// </summary>
        private static Host Model(long activeView, string picks = "")
        {
            // A panel template: {0} is both the id and the x of its point, {1} is the name and
            // panel name, {2} the type, and {3} extra props; the doubled braces are literal braces
            // for string.Format.
            string panel = @"{{ ""id"": {0}, ""class"": ""FamilyInstance"", ""name"": ""{1}"", ""type"": {2}, ""level"": 10, ""point"": [{0}.0, 0.0, 0.0], ""parameters"": {{ ""RBS_ELEC_PANEL_NAME"": ""{1}"" }}, ""props"": {{ {3} }} }},";
            // A circuit, named by its id, whose props give the panel it starts from.
            string circuit = @"{{ ""id"": {0}, ""class"": ""ElectricalSystem"", ""name"": ""{0}"", ""props"": {{ ""baseEquipment"": {1} }} }},";
            string symbol = @"{{ ""id"": {0}, ""class"": ""FamilySymbol"", ""name"": ""{1}"", ""category"": ""{2}"", ""props"": {{ ""family"": {3} }} }},";
            // A panel's "system" prop is the circuit that feeds it, so S1 to S3 hang from M's
            // circuits and S31 and S32 from S3's; X1 has no feeding circuit.
            string json = @"{ ""activeView"": " + activeView + @", ""elements"": [
  { ""id"": 1, ""class"": ""ProjectInfo"", ""parameters"": { ""PROJECT_DATASET"": ""FI"" } },
  { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
  { ""id"": 11, ""class"": ""Level"", ""name"": ""Level 2"", ""props"": { ""elevation"": 12.0 } },
  { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"" } },
  { ""id"": 23, ""class"": ""ViewDrafting"", ""name"": ""Diagram"", ""props"": { ""viewType"": ""DraftingView"" } },
  { ""id"": 40, ""class"": ""TextNoteType"", ""name"": ""Text"" },
  { ""id"": 50, ""class"": ""Family"", ""name"": ""Panelboard"", ""category"": ""OST_ElectricalEquipment"", ""parameters"": { ""FAMILY_CONTENT_PART_TYPE"": 15 } },
  { ""id"": 52, ""class"": ""Family"", ""name"": ""Central"", ""category"": ""OST_ElectricalEquipment"", ""parameters"": { ""FAMILY_CONTENT_PART_TYPE"": 18 } },"
                + string.Format(symbol, 60, "PB", "OST_ElectricalEquipment", 50) + string.Format(symbol, 62, "Central", "OST_ElectricalEquipment", 52)
                + string.Format(symbol, 63, "Detector", "OST_FireAlarmDevices", 53) + string.Format(symbol, 64, "Socket", "OST_ElectricalFixtures", 54)
                + string.Format(symbol, 70, "MainPanel", "OST_DetailComponents", 55) + string.Format(symbol, 71, "SubPanelParent", "OST_DetailComponents", 55)
                + string.Format(symbol, 72, "SubPanelChildOnly", "OST_DetailComponents", 55) + string.Format(symbol, 76, "Detector", "OST_DetailComponents", 55)
                + string.Format(panel, 200, "M", 60, "") + string.Format(panel, 201, "S1", 60, @"""system"": 301") + string.Format(panel, 202, "S2", 60, @"""system"": 302")
                + string.Format(panel, 203, "S3", 60, @"""system"": 303") + string.Format(panel, 204, "S31", 60, @"""system"": 304") + string.Format(panel, 205, "S32", 60, @"""system"": 305")
                + string.Format(panel, 206, "X1", 62, "")
                + string.Format(circuit, 301, 200) + string.Format(circuit, 302, 200) + string.Format(circuit, 303, 200) + string.Format(circuit, 304, 203)
                + string.Format(circuit, 305, 203) + string.Format(circuit, 306, 201) + string.Format(circuit, 307, 201) + string.Format(circuit, 310, 206) + @"
  { ""id"": 401, ""class"": ""FamilyInstance"", ""type"": 64, ""level"": 10, ""point"": [5.0, -8.0, 1.0], ""parameters"": { ""CablePacketParamId"": """" }, ""props"": { ""system"": 306 } },
  { ""id"": 402, ""class"": ""FamilyInstance"", ""type"": 64, ""level"": 10, ""point"": [15.0, -8.0, 1.0], ""parameters"": { ""CablePacketParamId"": """" }, ""props"": { ""system"": 307 } },
  { ""id"": 410, ""class"": ""FamilyInstance"", ""type"": 63, ""level"": 10, ""point"": [5.0, 5.0, 9.0], ""props"": { ""system"": 310 } },
  { ""id"": 411, ""class"": ""FamilyInstance"", ""type"": 63, ""level"": 11, ""point"": [5.0, 5.0, 21.0], ""props"": { ""system"": 310 } },
  { ""id"": 412, ""class"": ""FamilyInstance"", ""type"": 63, ""level"": 10, ""point"": [9.0, 5.0, 9.0], ""props"": { ""system"": 310 } },
  { ""id"": 510, ""class"": ""CableTray"", ""level"": 10, ""curve"": [[0.0, -5.0, 10.0], [20.0, -5.0, 10.0]], ""parameters"": { ""RBS_CABLETRAY_WIDTH_PARAM"": 1.0, ""RBS_CABLETRAY_HEIGHT_PARAM"": 0.25 } },
  { ""id"": 511, ""class"": ""CableTray"", ""level"": 10, ""curve"": [[20.0, -5.0, 10.0], [20.0, 10.0, 10.0]] },
  { ""id"": 512, ""class"": ""CableTray"", ""level"": 10, ""curve"": [[30.0, -5.0, 10.0], [40.0, -5.0, 10.0]] },
  { ""id"": 520, ""class"": ""ConduitType"", ""name"": ""Packet"" },
  { ""id"": 540, ""class"": ""Conduit"", ""type"": 520, ""level"": 10, ""curve"": [[0.0, -5.0, 9.9], [20.0, -5.0, 9.9]] },
  { ""id"": 541, ""class"": ""Conduit"", ""type"": 520, ""level"": 10, ""curve"": [[20.0, -5.0, 9.9], [20.0, 10.0, 9.9]] },
  { ""id"": 550, ""class"": ""Conduit"", ""type"": 520, ""level"": 10, ""curve"": [[0.0, 20.0, 9.0], [15.0, 20.0, 9.0]] },
  { ""id"": 600, ""class"": ""FamilyInstance"", ""point"": [30.0, 0.0, 3.0], ""parameters"": { ""ConnectionNodeLinkParamId"": """" }, ""connectors"": [ { ""origin"": [30.0, 0.0, 3.0], ""domain"": ""DomainElectrical"" } ] },
  { ""id"": 601, ""class"": ""FamilyInstance"", ""point"": [30.0, 0.0, 15.0], ""parameters"": { ""ConnectionNodeLinkParamId"": """" }, ""connectors"": [ { ""origin"": [30.0, 0.0, 15.0], ""domain"": ""DomainElectrical"" } ] },
  { ""id"": 602, ""class"": ""FamilyInstance"", ""point"": [30.0, 9.0, 3.0], ""parameters"": { ""ConnectionNodeLinkParamId"": """" }, ""connectors"": [ { ""origin"": [30.0, 9.0, 3.0], ""domain"": ""DomainElectrical"" } ] },
  { ""id"": 610, ""class"": ""FamilyInstance"", ""point"": [35.0, 0.0, 3.0], ""parameters"": { ""ConnectionNodeLinkParamId"": """" }, ""connectors"": [ { ""origin"": [35.0, 0.0, 3.0], ""domain"": ""DomainPiping"" } ] },
  { ""id"": 611, ""class"": ""FamilyInstance"", ""point"": [35.0, 0.0, 15.0], ""parameters"": { ""ConnectionNodeLinkParamId"": """" }, ""connectors"": [ { ""origin"": [35.0, 0.0, 15.0], ""domain"": ""DomainPiping"" } ] }
  ], ""links"": [[510, 1, 511, 0], [540, 1, 541, 0]], ""picks"": [" + picks + "] }";
            // The links join tray 510's end 1 to tray 511's end 0 and conduit 540 to 541; the
            // picks fill the scripted selection in order.
            return new Host(json);
        }

        private static Dictionary<string, SchematicPanel> Layout(Host host, TypeOfELVSchematic type)
        {
            // The diagram is built from every main panel in the document, with settings of the
            // asked schematic type.
            Diagram diagram = DiagramBuilder.Build(ElectricalPanel.MainPanels(host.Doc), new Welvidor.BelviLix.Electrical.RiserDiagram.Settings(host.Doc, type));
            // Every panel of every network, keyed by name; ToDictionary would throw if two panels
            // shared a name.
            return diagram.Figures.Cast<ShematicPanelNetwork>().SelectMany(n => n.AllPanels).ToDictionary(p => p.ElcPanel.Name);
        }

        /// <summary>
        /// Elements of type T owned by the given view, which is how the tests find what was drawn
        /// in a drafting or plan view.
        /// </summary>
        private static List<T> Added<T>(Host host, long viewId) where T : Element
            => new FilteredElementCollector(host.Doc).OfClass(typeof(T)).Cast<T>().Where(e => e.OwnerViewId.Value == viewId).ToList();

        [Fact]
        public void RiserDiagramDrawsEachPanelWithItsSymbolAndNameIntoTheDraftingView()
        {
            Host host = Model(23);

            Assert.Equal(Result.Succeeded, host.Run(new CExtRiserDiagram(), out _));

            List<FamilyInstance> symbols = Added<FamilyInstance>(host, 23);
            // Two main panels (M and X1), the one sub panel that feeds others (S3), and four sub
            // panels that feed none.
            Assert.Equal(new[] { "MainPanel", "MainPanel", "SubPanelChildOnly", "SubPanelChildOnly", "SubPanelChildOnly", "SubPanelChildOnly", "SubPanelParent" },
                symbols.Select(s => s.Symbol.Name).OrderBy(n => n));
            Assert.Equal(new[] { "M", "S1", "S2", "S3", "S31", "S32", "X1" }, Added<TextNote>(host, 23).Select(t => t.Text).OrderBy(n => n));
            // A supply line for each of the five sub panels and a bus for M and S3.
            Assert.Equal(7, Added<DetailLine>(host, 23).Count);
        }

        [Fact]
        public void RiserLayoutGivesEachEndPanelASlotAndTrimsTheBusToTheLastSubPanel()
        {
            Dictionary<string, SchematicPanel> panels = Layout(Model(23), TypeOfELVSchematic.NotELVSchematic);

            // End panels take slots two apart, 0, 2, 4 and 6; S31, the first under S3, shares S3's
            // slot.
            Assert.Equal(new double[] { 0, 2, 4, 4, 6 }, new[] { "S1", "S2", "S3", "S31", "S32" }.Select(n => panels[n].Orientation.LocationRight));
            Assert.Equal(new[] { 1, 2, 2, 3 }, new[] { "M", "S1", "S3", "S32" }.Select(n => panels[n].Row));
            Assert.Equal(-12, panels["S31"].Orientation.LocationUp);
            // Four end panels span three gaps, cut back to S3's slot; S3 spans one gap.
            Assert.Equal(4, panels["M"].Orientation.AdjustedLength);
            // S3's bus runs from S31 at 4 to S32 at 6.
            Assert.Equal(2, panels["S3"].Orientation.AdjustedLength);
            // The next main panel starts two gaps right of S32's symbol.
            Assert.Equal(11, panels["X1"].Orientation.LocationRight);
            // Panels under different main panels are refused in both directions.
            Assert.False(ShematicPanelNetwork.IsAllowToAddPanel(panels["X1"].ElcPanel, panels["M"].ElcPanel));
            Assert.False(ShematicPanelNetwork.IsAllowToAddPanel(panels["M"].ElcPanel, panels["X1"].ElcPanel));
        }

        [Fact]
        public void ElvLayoutGivesDeviceCircuitsSlotsAndPassesThemToTheFeeder()
        {
            Dictionary<string, SchematicPanel> panels = Layout(Model(23), TypeOfELVSchematic.ELVSchematic);

            // S1's two circuits take two slots, so M's bus grows by one and S2 moves one gap right.
            Assert.Equal(8, panels["M"].Orientation.AdjustedLength);
            Assert.Equal(new double[] { 0, 4, 6 }, new[] { "S1", "S2", "S3" }.Select(n => panels[n].Orientation.LocationRight));
            // S1's two circuits take slots 0 and 2.
            Assert.Equal(new double[] { 0, 2 }, panels["S1"].ShemaCircuits.Select(c => c.Orientation.LocationRight));
        }

        [Fact]
        public void ElvSystemDiagramDrawsTheDevicesOfACircuitOneGapApartFromTheLowestLevel()
        {
            Host host = Model(23);

            // The command stops at its panel choice, a WPF window; then X1 alone is chosen.
            Assert.Equal(Result.Failed, host.Run(new CExtELVSystemDiagram(), out string message));
            Assert.Contains("PresentationFramework", message);
            Assert.True(CExtELVSystemDiagram.draw(host.Doc, ElectricalPanel.MainPanels(host.Doc).Where(p => p.Name == "X1").ToList()));

            List<XYZ> detectors = Added<FamilyInstance>(host, 23).Where(s => s.Symbol.Name == "Detector").Select(s => ((LocationPoint)s.Location).Point).ToList();
            // X1 starts at 0; its one circuit leaves at the symbol's end.
            Assert.Equal(new[] { new XYZ(1, -2, 0), new XYZ(1, -4, 0), new XYZ(1, -6, 0) }, detectors, new XyzComparer());
            // Only X1 was chosen, so M's name is not drawn.
            Assert.DoesNotContain(Added<TextNote>(host, 23), t => t.Text == "M");
        }

        [Fact]
        public void ElvSystemDiagramLeavesTheUntickedSubPanelsOut()
        {
            Host host = Model(23);
            // The panel choice's tree as its view model makes it (its window, WPF, can't open here), all ticked.
            SelectPanelsVM vm = (SelectPanelsVM)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SelectPanelsVM));
            TreeVM tree = new TreeVM();
            ElectricalPanel.MainPanels(host.Doc).ForEach(p => tree.Items.Add(vm.CreatePanelVM(tree, null, p)));
            tree.CheckAllCmd.Execute(null);

            // S2 of M's three sub panels, and both of S3's.
            TreeItemVM m = tree.Items.Single(i => i.Text1 == "M");
            m.Nodes.Single(n => n.Text1 == "S2").IsChecked = false;
            // S3's two children are unticked, but S3 itself stays ticked.
            m.Nodes.Single(n => n.Text1 == "S3").Nodes.ToList().ForEach(n => n.IsChecked = false);

            Assert.True(CExtELVSystemDiagram.draw(host.Doc, CExtELVSystemDiagram.chosenPanels(tree)));
            // S2, S31 and S32 are left out; S3 is drawn because it is still ticked.
            Assert.Equal(new[] { "M", "S1", "S3", "X1" }, Added<TextNote>(host, 23).Select(t => t.Text).OrderBy(n => n));
        }

        [Fact]
        public void DiagramOfAModelWithoutPanelsIsCancelled()
        {
            Host host = Model(23);
            using (Transaction t = new Transaction(host.Doc, "no panels"))
            {
                t.Start();
                // Deletes every electrical equipment instance, so no panel is left.
                host.Doc.Delete(new FilteredElementCollector(host.Doc).OfCategory(BuiltInCategory.OST_ElectricalEquipment).WhereElementIsNotElementType().ToElementIds());
                t.Commit();
            }

            Assert.Equal(Result.Cancelled, host.Run(new CExtRiserDiagram(), out _));
            // TaskDialog.Shown holds the dialogs the host displayed; the last one gives the
            // cancellation's reason.
            Assert.Equal("[TaskDialog] BelviLix: The model has no electrical panel.", TaskDialog.Shown.Last());
        }

        [Fact]
        public void HideConduitHidesTheConduitsOfTheActiveViewAndUnhideShowsThemAgain()
        {
            Host host = Model(20);
            View view = host.Get<View>(20);

            Assert.Equal(Result.Succeeded, host.Run(new CExtHideConduit(), out _));
            // All three conduits are hidden, including 550, which is not linked to the others.
            Assert.True(new long[] { 540, 541, 550 }.All(id => host.Get<Element>(id).IsHidden(view)));
            // The tray is left visible.
            Assert.False(host.Get<Element>(510).IsHidden(view));

            Assert.Equal(Result.Succeeded, host.Run(new CExtUnhideConduit(), out _));
            Assert.DoesNotContain(new FilteredElementCollector(host.Doc).OfClass(typeof(Conduit)), c => c.IsHidden(view));
        }

        [Fact]
        public void CablePacketRouteLaysJoinedConduitsAlongTheTraysAndRefusesTraysThatDoNotJoin()
        {
            // The first pick names the joined trays out of order; the second names 510 and 512,
            // which do not join.
            Host host = Model(20, @"{ ""elements"": [511, 510] }, { ""elements"": [510, 512] }");

            Assert.Equal(Result.Succeeded, host.Run(new CExtCablePacketRoute(), out _));
            // The command leaves the new conduits selected.
            List<Conduit> packet = host.UIApp.ActiveUIDocument.Selection.GetElementIds().Select(id => (Conduit)host.Doc.GetElement(id)).ToList();
            Assert.Equal(2, packet.Count);
            // The first conduit ends at the trays' joint, (20, −5, 10), at tray height.
            Assert.True(((LocationCurve)packet[0].Location).Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(20, -5, 10)));
            Assert.True(packet[0].ConnectorManager.Lookup(1).IsConnectedTo(packet[1].ConnectorManager.Lookup(0)));

            int conduits = new FilteredElementCollector(host.Doc).OfClass(typeof(Conduit)).GetElementCount();
            // Trays that do not join cancel the second run, and no conduit is added.
            Assert.Equal(Result.Cancelled, host.Run(new CExtCablePacketRoute(), out _));
            Assert.Equal(conduits, new FilteredElementCollector(host.Doc).OfClass(typeof(Conduit)).GetElementCount());
        }

        [Fact]
        public void CablePacketConnectionLinesAreDrawnHiddenAndShownAgain()
        {
            // Picks: the packet's conduit 540, then the two sockets, then 541 for hiding and 540
            // for showing.
            Host host = Model(20, @"{ ""element"": 540 }, { ""elements"": [401, 402] }, { ""element"": 541 }, { ""element"": 540 }");

            Assert.Equal(Result.Succeeded, host.Run(new CExtCreateCablePacketConnection(), out _));
            List<Curve> lines = Added<DetailLine>(host, 20).Select(l => l.GeometryCurve).ToList();
            // From each socket to the packet's nearest point, on the plan's work plane.
            Assert.Contains(lines, l => l.GetEndPoint(0).IsAlmostEqualTo(new XYZ(5, -8, 0)) && l.GetEndPoint(1).IsAlmostEqualTo(new XYZ(5, -5, 0)));
            Assert.Contains(lines, l => l.GetEndPoint(0).IsAlmostEqualTo(new XYZ(15, -8, 0)) && l.GetEndPoint(1).IsAlmostEqualTo(new XYZ(15, -5, 0)));
            Assert.Equal(2, lines.Count);

            // The other conduit of the run stands for the same packet.
            Assert.Equal(Result.Succeeded, host.Run(new CExtHideCablePacketConnection(), out _));
            // Picking 541 hides the lines drawn from 540.
            Assert.Empty(Added<DetailLine>(host, 20));

            Assert.Equal(Result.Succeeded, host.Run(new CExtShowCablePacketConnection(), out _));
            Assert.Equal(2, Added<DetailLine>(host, 20).Count);
        }

        [Fact]
        public void ConnectionNodesLinkInPairsOfTheirDomain()
        {
            // The pipe link ignores the electrical node picked first.
            Host host = Model(20, @"{ ""element"": 600 }, { ""element"": 601 }, { ""element"": 600 }, { ""element"": 610 }, { ""element"": 611 }, { ""element"": 610 }");
            FamilyInstance[] nodes = new long[] { 600, 601, 602, 610, 611 }.Select(host.Get<FamilyInstance>).ToArray();

            Assert.Equal(Result.Succeeded, host.Run(new CExtConnectionNodeLink(), out _));
            // The link runs both ways.
            Assert.Equal(nodes[1].Id, ConnectionNodeLink.linkedNode(nodes[0]).Id);
            Assert.Equal(nodes[0].Id, ConnectionNodeLink.linkedNode(nodes[1]).Id);

            Assert.Equal(Result.Succeeded, host.Run(new CExtConnectionNodePipeLink(), out _));
            Assert.Equal(nodes[4].Id, ConnectionNodeLink.linkedNode(nodes[3]).Id);

            Assert.Equal(Result.Succeeded, host.Run(new CExtManageConnectionNodePipeLink(), out _));
            // The manager selects the node linked to the one picked.
            Assert.Equal(new[] { nodes[4].Id }, host.UIApp.ActiveUIDocument.Selection.GetElementIds());

            // Linking 600 anew ends its link with 601.
            using (Transaction t = new Transaction(host.Doc, "relink"))
            {
                t.Start();
                ConnectionNodeLink.link(nodes[0], nodes[2]);
                t.Commit();
            }
            // Linking 600 to 602 leaves 601 with no linked node.
            Assert.Null(ConnectionNodeLink.linkedNode(nodes[1]));
            Assert.Equal(nodes[0].Id, ConnectionNodeLink.linkedNode(nodes[2]).Id);
        }

        [Fact]
        public void EffectiveDimensionsOfATrayAreItsInnerSizeInMillimetres()
        {
            Host host = Model(20);

            CableTrayFilling.GetEffectiveDimensions(host.Get<Element>(510), out double width, out double height);
            // The tray's 1 ft width and 0.25 ft height, converted at 304.8 mm a foot.
            Assert.Equal(304.8, width, 6);
            Assert.Equal(76.2, height, 6);
            CableTrayFilling.GetEffectiveDimensions(host.Get<Element>(200), out width, out height);
            // For panel 200, which is not a tray, the two sizes add up to 0.
            Assert.Equal(0, width + height);
        }

        [Fact]
        public void FillingSetsAreStoredByIdNeedANameAndComeBackFromTheirFile()
        {
            CableTrayFillingConfig config = new CableTrayFillingConfig();
            CableTrayFillingConfigItem power = new CableTrayFillingConfigItem("Power", "1") { EffectiveWidth = 300, ReferenceCableTrayId = "tray" };
            CableTraySlotItem slot = new CableTraySlotItem(1) { SlotInUse = true, Width = 300 };
            slot.SystemCodes.Add("P1");
            power.SlotItems.Add(slot);

            Assert.True(config.SaveItem(power));
            // The second item has the same id, "1", so it takes the first one's place.
            Assert.True(config.SaveItem(new CableTrayFillingConfigItem("Power 2", "1")));
            // An item with an empty name is refused.
            Assert.False(config.SaveItem(new CableTrayFillingConfigItem("", "2")));
            // Only Power 2 is left, stored under id "1".
            Assert.Equal(new[] { "Power 2" }, config.Items.Select(i => i.Name));
            // Saving Power again puts it back under id "1" in place of Power 2.
            Assert.True(config.SaveItem(power));
            // No item has id "2", so nothing is deleted.
            Assert.False(config.DeleteItem("2"));

            string path = System.IO.Path.GetTempFileName();
            // The temporary file is deleted at the end of the test.
            Assert.True(config.Save(path));
            CableTrayFillingConfigItem loaded = CableTrayFillingConfig.Load(path).Items.Single();
            Assert.Equal(new object[] { "Power", 300, "tray" }, new object[] { loaded.Name, loaded.EffectiveWidth, loaded.ReferenceCableTrayId });
            Assert.True(loaded.GetSlotItem(1, out CableTraySlotItem loadedSlot));
            Assert.Equal(new[] { "P1" }, loadedSlot.SystemCodes);
            Assert.False(loaded.GetSlotItem(2, out _));
            // Loading from a file that does not exist gives a config with no items.
            Assert.Empty(CableTrayFillingConfig.Load(path + ".none").Items);
            System.IO.File.Delete(path);
        }

        /// <summary>
        /// Compares points with Revit's tolerance; GetHashCode returns 0 for every point, so that
        /// near points, which would hash differently, still reach Equals.
        /// </summary>
        private class XyzComparer : IEqualityComparer<XYZ>
        {
            public bool Equals(XYZ a, XYZ b) => a.IsAlmostEqualTo(b);
            public int GetHashCode(XYZ p) => 0;
        }
    }
}
