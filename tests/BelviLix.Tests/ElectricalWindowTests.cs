/*
 * Checks the electrical commands that open a WPF window, using a simulated Revit host built from a
 * JSON model. Each test builds the model with Model, passing any preselected ids or scripted
 * picks. Model edits run inside Change, which wraps them in a transaction. A command run through
 * the host is expected to fail with a message naming the assembly or type it could not load. The
 * logic behind each window is called directly and its results asserted: cable tray filling
 * packets, slot and alignment view models, distribution box create and update, node link details,
 * panel arrows and the EKlimax export.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Common.Data.Serialization;
using Welvidor.BelviLix.Electrical.Element;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Electrical;
using Welvidor.BelviLix.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>The electrical jobs that open a window: each command up to its window, then what the window's choices lead to.</summary>
    public class ElectricalWindowTests
    {
        /// <summary>
        /// Panel M feeds S1 (circuit 301); S1 feeds sockets 401 and 402 (circuit 306, wire type "MMJ 3x2.5"); the central X1 feeds
        /// detector 410. Conduits 540 and 541 make a cable packet in tray 510; connection nodes 600 and 601 are linked.
        /// </summary>
        private static Host Model(string selection = "", string picks = "")
        {
            // A string.Format template for a connection node: {0} is the id, {1} the z of both its
            // point and connector, and {2} the uniqueId it links to. Doubled braces are literal
            // JSON braces. The trailing comma matches the other element entries, because the
            // result is spliced in just before the closing bracket.
            string node = @"{{ ""id"": {0}, ""class"": ""FamilyInstance"", ""type"": 65, ""level"": 10, ""point"": [30.0, 0.0, {1}], ""parameters"": {{ ""ConnectionNodeLinkParamId"": ""{2}"" }},
    ""uniqueId"": ""node-{0}"", ""connectors"": [ {{ ""origin"": [30.0, 0.0, {1}], ""domain"": ""DomainElectrical"" }} ] }},";
            // The selection and picks arguments are spliced raw into JSON arrays, so callers pass
            // comma-separated ids or JSON objects, and the empty defaults give empty arrays.
            // Conduits 540 and 541 meet at (20, -5, 9.9), and the single link joins them. Nodes
            // 600 and 601 each carry the other's uniqueId in ConnectionNodeLinkParamId.
            return new Host(@"{ ""activeView"": 20, ""selection"": [" + selection + @"], ""elements"": [
  { ""id"": 1, ""class"": ""ProjectInfo"", ""parameters"": { ""PROJECT_DATASET"": ""Test"" } },
  { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
  { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"" } },
  { ""id"": 23, ""class"": ""ViewDrafting"", ""name"": ""Diagram"", ""props"": { ""viewType"": ""DraftingView"" } },
  { ""id"": 40, ""class"": ""TextNoteType"", ""name"": ""Text"" },
  { ""id"": 50, ""class"": ""Family"", ""name"": ""Panelboard"", ""category"": ""OST_ElectricalEquipment"", ""parameters"": { ""FAMILY_CONTENT_PART_TYPE"": 15 } },
  { ""id"": 52, ""class"": ""Family"", ""name"": ""Central"", ""category"": ""OST_ElectricalEquipment"", ""parameters"": { ""FAMILY_CONTENT_PART_TYPE"": 18 } },
  { ""id"": 56, ""class"": ""Family"", ""name"": ""Node"", ""category"": ""OST_ElectricalFixtures"" },
  { ""id"": 60, ""class"": ""FamilySymbol"", ""name"": ""PB"", ""category"": ""OST_ElectricalEquipment"", ""props"": { ""family"": 50 } },
  { ""id"": 62, ""class"": ""FamilySymbol"", ""name"": ""Central"", ""category"": ""OST_ElectricalEquipment"", ""props"": { ""family"": 52 } },
  { ""id"": 63, ""class"": ""FamilySymbol"", ""name"": ""Detector"", ""category"": ""OST_FireAlarmDevices"" },
  { ""id"": 64, ""class"": ""FamilySymbol"", ""name"": ""Socket"", ""category"": ""OST_ElectricalFixtures"" },
  { ""id"": 65, ""class"": ""FamilySymbol"", ""name"": ""Node 1"", ""category"": ""OST_ElectricalFixtures"", ""props"": { ""family"": 56 }, ""parameters"": { ""Voltage"": ""230 V"" } },
  { ""id"": 200, ""class"": ""FamilyInstance"", ""type"": 60, ""level"": 10, ""point"": [0.0, 0.0, 0.0], ""parameters"": { ""RBS_ELEC_PANEL_NAME"": ""M"" } },
  { ""id"": 201, ""class"": ""FamilyInstance"", ""type"": 60, ""level"": 10, ""point"": [3.0, 0.0, 0.0], ""parameters"": { ""RBS_ELEC_PANEL_NAME"": ""S1"" }, ""props"": { ""system"": 301 } },
  { ""id"": 206, ""class"": ""FamilyInstance"", ""type"": 62, ""level"": 10, ""point"": [9.0, 0.0, 0.0], ""parameters"": { ""RBS_ELEC_PANEL_NAME"": ""X1"" } },
  { ""id"": 301, ""class"": ""ElectricalSystem"", ""name"": ""M-1"", ""props"": { ""baseEquipment"": 200 } },
  { ""id"": 306, ""class"": ""ElectricalSystem"", ""name"": ""S1-1"", ""parameters"": { ""RBS_ELEC_CIRCUIT_NUMBER"": ""1"", ""Wire Type"": ""MMJ 3x2.5"" }, ""props"": { ""baseEquipment"": 201 } },
  { ""id"": 310, ""class"": ""ElectricalSystem"", ""name"": ""X1-1"", ""props"": { ""baseEquipment"": 206 } },
  { ""id"": 401, ""class"": ""FamilyInstance"", ""type"": 64, ""level"": 10, ""point"": [5.0, -8.0, 1.0], ""parameters"": { ""CablePacketParamId"": ""packet"", ""ALL_MODEL_MARK"": ""P-7"" }, ""props"": { ""system"": 306 } },
  { ""id"": 402, ""class"": ""FamilyInstance"", ""type"": 64, ""level"": 10, ""point"": [15.0, -8.0, 1.0], ""parameters"": { ""CablePacketParamId"": ""packet"" }, ""props"": { ""system"": 306 } },
  { ""id"": 410, ""class"": ""FamilyInstance"", ""type"": 63, ""level"": 10, ""point"": [5.0, 5.0, 9.0], ""parameters"": { ""ParamSystemTypesCode"": ""FA"" }, ""props"": { ""system"": 310 } },
  { ""id"": 510, ""class"": ""CableTray"", ""level"": 10, ""uniqueId"": ""tray"", ""curve"": [[0.0, -5.0, 10.0], [20.0, -5.0, 10.0]], ""parameters"": { ""RBS_CABLETRAY_WIDTH_PARAM"": 1.0, ""RBS_CABLETRAY_HEIGHT_PARAM"": 0.25 } },
  { ""id"": 520, ""class"": ""ConduitType"", ""name"": ""Packet"" },
  { ""id"": 540, ""class"": ""Conduit"", ""type"": 520, ""level"": 10, ""uniqueId"": ""packet"", ""curve"": [[0.0, -5.0, 9.9], [20.0, -5.0, 9.9]] },
  { ""id"": 541, ""class"": ""Conduit"", ""type"": 520, ""level"": 10, ""curve"": [[20.0, -5.0, 9.9], [20.0, 10.0, 9.9]] },"
  + string.Format(node, 600, 3.0, "node-601") + string.Format(node, 601, 15.0, "node-600") + @"
  ], ""links"": [[540, 1, 541, 0]], ""picks"": [" + picks + "] }");
        }

        /// <summary>
        /// Runs a model edit inside a named transaction. If the action throws, Commit is skipped
        /// and the using block disposes the started transaction, so the exception reaches the test.
        /// </summary>
        private static void Change(Host host, System.Action change)
        {
            using (Transaction t = new Transaction(host.Doc, "test"))
            {
                t.Start();
                change();
                t.Commit();
            }
        }

        /// <summary>
        /// Each case pairs a command type with text expected in its failure. Only the panel border
        /// arrow fails with a TypeLoadException rather than a missing PresentationFramework.
        /// </summary>
        [Theory]
        [InlineData(typeof(CExtCableTrayFilling), "PresentationFramework")]
        [InlineData(typeof(CExtCreateGenericDistributionBox), "PresentationFramework")]
        [InlineData(typeof(CExtPanelBorderArrow), "TypeLoadException")]
        [InlineData(typeof(CExtEKlimaxExport), "PresentationFramework")]
        public void ACommandReachesItsWindow(System.Type command, string failure)
        {
            // Conduit 540 and tray 510 are preselected, so commands that read the selection get
            // past that step and reach their window.
            Host host = Model("540, 510");

            // WPF does not run under Mono: the window, or a view model that makes WPF lists (a type the panel border
            // arrow's view model can't load), is as far as the command gets here.
            Assert.Equal(Result.Failed, host.Run((IExternalCommand)System.Activator.CreateInstance(command), out string message));
            // The expected text may appear in the returned message or only in the journal, so both
            // are searched as one string.
            Assert.Contains(failure, message + string.Join("\n", host.App.Journal));
        }

        [Fact]
        public void ACableTrayFillingIsDrawnFromThePacketsCablesAndCanBeEditedAgain()
        {
            Host host = Model();
            // Sockets 401 and 402 carry CablePacketParamId "packet", the uniqueId of conduit 540.
            // Passing 540, 510 and 541 together still yields exactly one packet.
            List<CablePacket> packets = CableTrayFilling.packets(new long[] { 540, 510, 541 }.Select(host.Get<Element>));
            Dictionary<string, List<CableData>> cables = CableTrayFilling.cables(packets);
            // Circuits are split into two lists. The detector's ParamSystemTypesCode "FA" puts its
            // circuit in the tele/data list, while the socket circuit S1-1 goes to the electrical
            // list.
            CableTrayFilling.systems(host.Doc, out List<CRevSystemData> electrical, out List<CRevSystemData> teleData);

            // One packet; its two sockets share circuit S1-1, one cable named by its wire type.
            Assert.Single(packets);
            Assert.Equal(new[] { "S1-1" }, cables.Keys);
            Assert.Equal(new[] { "MMJ 3x2.5" }, cables["S1-1"].Select(c => c.name));
            Assert.Equal(new[] { "S1-1" }, electrical.Select(s => s.Code));
            Assert.Equal(new[] { "FA" }, teleData.Select(s => s.Code));

            // The two slot widths, 200 + 100, add up to the effective width of 300. ScaleFactor 2
            // doubles the drawn size checked below.
            CableTrayFillingConfigItem item = new CableTrayFillingConfigItem("Power", "1") { EffectiveWidth = 300, EffectiveHeight = 100, ScaleFactor = 2 };
            item.SlotItems.Add(new CableTraySlotItem(1) { SlotInUse = true, Width = 200, SystemCodes = { "S1-1" } });
            item.SlotItems.Add(new CableTraySlotItem(2) { SlotInUse = true, Width = 100 });
            Assert.NotNull(CableTrayFilling.preview(item, cables));
            DirectShape filling = null;
            // The write creates an element, so it must run inside a transaction.
            Change(host, () => filling = CableTrayFilling.write(host.Get<View>(20), new XYZ(1, 2, 0), item, packets, null));

            Assert.Equal((long)BuiltInCategory.OST_Casework, filling.Category.Id.Value);
            BoundingBoxXYZ box = filling.get_BoundingBox(null);
            Assert.True(new XYZ(1, 2, 0).IsAlmostEqualTo(box.Min));
            // The box spans the scaled effective size converted from millimetres to feet: 300 × 2
            // = 600 mm wide (about 1.9685 ft) and 100 × 2 = 200 mm high, measured from the
            // insertion point (1, 2, 0).
            Assert.True(new XYZ(1 + 600 / 304.8, 2 + 200 / 304.8, 0).IsAlmostEqualTo(box.Max));
            // Reading the shape back returns the packet uniqueIds and slot system codes stored by
            // write. This round trip is what lets the edit command restore the window's state.
            CableTrayFillingElementData kept = CableTrayFilling.read(filling);
            Assert.Equal(new[] { "packet" }, kept.PacketIds);
            Assert.Equal(new[] { "S1-1" }, kept.ConfigItem.SlotItems[0].SystemCodes);

            // Edit takes the filling the user selects, with its packets, up to the window.
            host.UIApp.ActiveUIDocument.Selection.SetElementIds(new[] { filling.Id });
            // The edit command takes the selected filling and fails only at the window.
            Assert.Equal(Result.Failed, host.Run(new CExtEditCableTrayFilling(), out string message));
            Assert.Contains("PresentationFramework", message);
        }

        [Fact]
        public void AFillingSlotTicksItsSystemsAndKeepsThemInItsSet()
        {
            // Records each callback the slot view model fires, in order.
            List<string> heard = new List<string>();
            List<CRevSystemData> systems = new List<CRevSystemData> { new CRevSystemData("P1", "P1"), new CRevSystemData("P2", "P2") };
            // The three callbacks, in order, report a ticked system, a select-all and a width
            // change. The first two receive the slot header.
            CableTrayFillingSlotsVM slot = new CableTrayFillingSlotsVM(systems, new List<CRevSystemData> { new CRevSystemData("FA", "FA") }, "Slot 1", true,
                header => heard.Add("ticked " + header), header => heard.Add("all " + header), () => heard.Add("width"));

            CableTraySlotItem stored = new CableTraySlotItem(1) { SlotInUse = false, Width = 250, SystemCodes = { "P2", "FA" } };
            // Applying the stored slot fires the first four recorded callbacks: two width changes,
            // then one tick for each of the two stored codes, P2 and FA.
            slot.ApplyConfig(stored);
            slot.SelectAllCmd.Execute(null);
            // A negative width is still stored and still fires the width callback, but it is
            // flagged invalid.
            slot.Width.Value = -1;

            Assert.Equal(new[] { "width", "width", "ticked Slot 1", "ticked Slot 1", "all Slot 1", "width" }, heard);
            Assert.False(slot.Width.IsValueValid);
            // Unticking a tree node directly reports a tick with an empty header, not the slot's
            // header.
            slot.SystemTree.Items[0].Nodes[1].IsChecked = false;
            Assert.Equal("ticked ", heard.Last());
            CableTraySlotItem synched = new CableTraySlotItem(1);
            slot.SynchToConfig(ref synched);
            // SlotInUse stays false from the applied config even after select-all. The invalid
            // width of -1 is copied as it is, and only FA remains among the codes.
            Assert.Equal(new object[] { false, -1, "FA" }, new object[] { synched.SlotInUse, synched.Width, string.Join(",", synched.SystemCodes) });
        }

        [Fact]
        public void AGenericDistributionBoxTakesTheSizesHeightAndClassificationGivenAndCanBeUpdated()
        {
            Host host = Model("540, 510");
            // The classification file's path comes from the document. The test writes a single
            // entry with guid g1 and short name D1, and deletes the file in finally.
            string classifications = CRevClassificationHandler.classificationFile(CRevDocument.get(host.Doc));
            Directory.CreateDirectory(Path.GetDirectoryName(classifications));
            File.WriteAllText(classifications, @"<ArrayOfCRevClassification xmlns=""http://schemas.datacontract.org/2004/07/Welvidor.BelviLix"">
  <CRevClassification><Description>Distribution box</Description><Guid>g1</Guid><PartClassId>211</PartClassId><Program>T</Program><ShortName>D1</ShortName><Unit>pcs</Unit></CRevClassification>
</ArrayOfCRevClassification>");
            try
            {
                // A tray gives the sizes; the box's centre is set 2400 mm above the level.
                GenericDistributionBoxVM vm = new GenericDistributionBoxVM(host.Doc, host.UIApp.ActiveUIDocument, GenericDistributionBox.PartClassId);
                // Tray 510's width of 1.0 ft and height of 0.25 ft become 304.8 mm and 76.2 mm.
                vm.SetReferencedDimensionValues(new CRevDetailedElement(host.Get<Element>(510)));
                vm.OnWindowLoaded();
                vm.AlignmentVm.CenterOffset.Value = 2400;
                vm.ClassificationGuid = "g1";
                Assert.Equal(new[] { 500, 304.8, 76.2 }, new[] { vm.Length.Value, vm.Width.Value, vm.Height.Value });
                // Offsets are whole millimetres: half of 76.2 is 38.1, giving a top of 2400 + 38 =
                // 2438 and a bottom of 2400 - 38 = 2362.
                Assert.Equal(new[] { 2438, 2362 }, new[] { vm.AlignmentVm.TopOffset.Value, vm.AlignmentVm.BottomOffset.Value });
                // Closing with true keeps these sizes, and the next dialog starts from them.
                vm.OnWindowClosed(true);
                // A new dialog starts from the sizes the last one closed with.
                GenericDistributionBoxVM again = new GenericDistributionBoxVM(host.Doc, host.UIApp.ActiveUIDocument, GenericDistributionBox.PartClassId);
                again.OnWindowLoaded();
                Assert.Equal(new[] { 500, 304.8, 76.2 }, new[] { again.Length.Value, again.Width.Value, again.Height.Value });
                vm.HasPreviousSessionElevations = true;
                FamilyInstance box = GenericDistributionBox.create(host.Doc, vm, new XYZ(4, 5, 0), host.Get<Level>(10));

                // The type name rounds each size to whole millimetres, so 304.8 becomes 305 and
                // 76.2 becomes 76.
                Assert.Equal("500 x 305 x 76", box.Symbol.Name);
                Assert.Equal("D1", box.Symbol.LookupParameter("maLocalClassificationCode").AsString());
                // Level 10 is at elevation 0, so the location's z is just the 2400 mm centre
                // offset in feet.
                Assert.Equal(2400 / 304.8, ((LocationPoint)box.Location).Point.Z, 6);
                Assert.Equal(304.8 / 304.8, box.Symbol.LookupParameter("kGenericDistributionBoxWidthP").AsDouble(), 6);
                // The code is cleared so the following update can be seen to restore it from the
                // classification file.
                Change(host, () => box.Symbol.LookupParameter("maLocalClassificationCode").Set(""));
                // UpdateToProject writes D1 back and reports it in a task dialog.
                vm.UpdateToProject.Execute(null);
                Assert.Equal("D1", box.Symbol.LookupParameter("maLocalClassificationCode").AsString());
                Assert.Contains("National classification shared parameters updated", TaskDialog.Shown.Last());

                // Update starts from the box's sizes; the last height given is kept for the next dialog.
                GenericDistributionBoxVM update = new GenericDistributionBoxVM(host.Doc, host.UIApp.ActiveUIDocument, GenericDistributionBox.PartClassId);
                // The sizes now come from the placed box's own type rather than from the tray.
                update.SetReferencedDimensionValues(new CRevDetailedElement(box.Symbol));
                update.OnWindowLoaded();
                Assert.Equal(new[] { 500, 304.8, 76.2 }, new[] { update.Length.Value, update.Width.Value, update.Height.Value }.Select(v => System.Math.Round(v, 6)));
                // The centre offset of 2400 is read back from the box, and the top and bottom
                // follow from its height.
                Assert.Equal(new[] { 2438, 2400, 2362 }, new[] { update.AlignmentVm.TopOffset.Value, update.AlignmentVm.CenterOffset.Value, update.AlignmentVm.BottomOffset.Value });
                update.Height.Value = 0;
                // A zero height makes the OK command unavailable.
                Assert.False(update.OkCommand.CanExecute(null));
                update.Height.Value = 300;
                // With a height of 300 and the bottom held at 1000, the centre is 1000 + 150 =
                // 1150 mm. That centre is the z checked after the update.
                update.AlignmentVm.BottomOffset.Value = 1000;
                GenericDistributionBox.update(host.Doc, update, new[] { box });
                Assert.Equal("500 x 305 x 300", box.Symbol.Name);
                Assert.Equal(1150 / 304.8, ((LocationPoint)box.Location).Point.Z, 6);

                host.UIApp.ActiveUIDocument.Selection.SetElementIds(new[] { box.Id });
                Assert.Equal(Result.Failed, host.Run(new CExtUpdateGenericDistributionBox(), out string message));
                Assert.Contains("PresentationFramework", message);
            }
            finally
            {
                // Deleting the file keeps this test's classification out of any later run.
                File.Delete(classifications);
            }
        }

        [Fact]
        public void AnAlignedHeightFollowsItsLockedEdgeAndTheLevel()
        {
            int half = 100;
            // The delegate reports a half-height of half and a width of 0. Because it captures the
            // local variable, changing half later changes what the view model reads.
            CRevAlignmentVM vm = new CRevAlignmentVM((out int h, out int w) => { h = half; w = 0; return true; }, "Invalid format");

            vm.TopOffset.Value = 1000;
            // With the top at 1000 and a half-height of 100, the centre is 900 and the bottom 800.
            Assert.Equal(new[] { 1000, 900, 800 }, new[] { vm.TopOffset.Value, vm.CenterOffset.Value, vm.BottomOffset.Value });
            half = 300;
            // Recomputing keeps the top fixed at 1000, because the top was the last edge set. A
            // half-height of 300 then gives a centre of 700 and a bottom of 400.
            vm.UpdateOffsetFields();
            Assert.Equal(new[] { 1000, 700, 400 }, new[] { vm.TopOffset.Value, vm.CenterOffset.Value, vm.BottomOffset.Value });

            // Absolute heights count from the level's elevation; the height above the level stays.
            vm.Elevation = 3000;
            // Switching to absolute heights adds the 3000 elevation to every shown value, so the
            // top becomes 4000 and the centre 3700.
            vm.UseAbsoluteHeightLevels = true;
            Assert.Equal(new[] { 4000, 3700 }, new[] { vm.TopOffset.Value, vm.CenterOffset.Value });
            Assert.Equal(700, vm.CenterOffset.ValueRelativeToOffset);
            // The 500 is counted from the level, so the bottom becomes 3000 + 500 = 3500. The
            // centre and top then follow at +300 and +600.
            vm.SetEdgeAlignment(500, AlignmentTarget.Bottom);
            Assert.Equal(new[] { 4100, 3800, 3500 }, new[] { vm.TopOffset.Value, vm.CenterOffset.Value, vm.BottomOffset.Value });
        }

        [Fact]
        public void ManagingAnElectricalNodeShowsItsLinkedNode()
        {
            // The scripted pick returns node 600, so the command gets as far as the window.
            Host host = Model("", @"{ ""element"": 600 }");

            Assert.Equal(Result.Failed, host.Run(new CExtManageConnectionNodeLink(), out string message));
            Assert.Contains("PresentationFramework", message);

            // Building the view model for node 601 directly exposes its link to node 600 and its
            // type's Voltage parameter.
            ShowElecConnNodeVM vm = CExtManageConnectionNodeLink.viewModel(host.Get<FamilyInstance>(601));
            Assert.Equal(new[] { "Node", "Node 1" }, new[] { vm.FamilyName, vm.TypeName });
            Assert.Equal("node-600", vm.InstanceParameterItems.Single(p => p.Name == "ConnectionNodeLinkParamId").Value);
            Assert.Equal("230 V", vm.TypeParameterItems.Single(p => p.Name == "Voltage").Value);
            Assert.NotNull(vm.PreviewImage);
        }

        [Fact]
        public void APanelBorderArrowNamesThePanelsWhereTheUserPicks()
        {
            Host host = Model();
            TextNote arrow = null;

            // Places the arrow as a text note in drafting view 23, inside a transaction.
            Change(host, () => arrow = CExtPanelBorderArrow.place(host.Get<View>(23), new XYZ(2, 3, 0), "M", "S1"));

            // The text joins the two panel names with a right arrow.
            Assert.Equal("M \u2192 S1", arrow.Text);
            Assert.Equal(23, arrow.OwnerViewId.Value);
            Assert.True(new XYZ(2, 3, 0).IsAlmostEqualTo(arrow.Coord));
        }

        [Fact]
        public void TheEKlimaxExportWritesAnItemForEachElectricalElementOfTheRange()
        {
            Host host = Model();
            // The export writes to a temporary file, which is deleted after both checks.
            string file = Path.GetTempFileName();

            // With range 2, the export writes eight items, numbered after the "E-" prefix. The
            // fourth is socket 401, carrying its level, panel S1 and circuit number 1 from circuit
            // 306.
            EKlimaxExport.write(file, EKlimaxExport.elements(host.Doc, new[] { new ElementId(401), new ElementId(510) }, 2), "E-", false);
            List<XElement> items = XDocument.Load(file).Root.Elements("Item").ToList();
            Assert.Equal(new[] { "E-1", "E-2", "E-3", "E-4", "E-5", "E-6", "E-7", "E-8" }, items.Select(i => (string)i.Attribute("Name")));
            XElement socket = items.Single(i => (string)i.Attribute("Name") == "E-4");
            Assert.Equal(new[] { "Socket", "Level 1", "S1", "1" }, new[] { "Type", "Level", "Panel", "Circuit" }.Select(a => (string)socket.Attribute(a)));

            // Range 1 takes the selection; part numbers name the items.
            EKlimaxExport.write(file, EKlimaxExport.elements(host.Doc, new[] { new ElementId(401), new ElementId(510) }, 1), "E-", true);
            // Of the two selected ids, only socket 401 is written, named by its ALL_MODEL_MARK
            // P-7.
            Assert.Equal(new[] { "P-7" }, XDocument.Load(file).Root.Elements("Item").Select(i => (string)i.Attribute("Name")));
            File.Delete(file);
        }
    }
}
