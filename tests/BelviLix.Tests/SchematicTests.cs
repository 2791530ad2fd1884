/*
 * Checks the schematic commands on a drafting view whose detail symbols point at model sockets or
 * a socket group. Each symbol stores the target's unique id in SchematicLinkParamId. Model builds
 * the host from JSON, filling two format templates for sockets and symbols. It takes optional
 * picks, a selection and the active view. PROJECT_SCHEMATIC_SETTINGS holds the mappings as
 * tab-separated rows, one per line. The tests run commands through the host and read results back
 * through Value, Ends and Point. The later tests also work the settings view model and its mapping
 * editor directly, with no window.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>The schematic commands on a drafting view whose symbols link to sockets and a group of sockets.</summary>
    public class SchematicTests
    {
        /// <summary>
        /// Sockets 200-202 (marks S-1..S-3, loads 200, 150, 100); group 300 holds 201 and 202. In drafting view 23: symbol 400 links to
        /// 200 and shares detail group 310 with the unlinked 403 (another type); 401 links to the group, 402 to a deleted socket, 404 to
        /// 201. Wire 500 runs from 400 to 401, detail line 501 from 401 to 403. The settings map the mark to Label (to the symbol group
        /// too), the load to Load (summed for a group) and Note back to the socket's comments.
        /// </summary>
        private static Host Model(string picks = "", string selection = "", long activeView = 23)
        {
            // Template slots: {0} id, {1} type, {2} x and y of the point, {3} link value, {4}
            // Note. The doubled braces come out as literal JSON braces after string.Format.
            string symbol = @"{{ ""id"": {0}, ""class"": ""FamilyInstance"", ""type"": {1}, ""category"": ""OST_DetailComponents"", ""ownerView"": 23, ""point"": [{2}, 0.0],
      ""parameters"": {{ ""SchematicLinkParamId"": ""{3}"", ""Label"": """", ""Load"": 0.0, ""Note"": ""{4}"" }} }},";
            // Template slots: {0} is used for both the id and the unique id "socket-{0}", which is
            // the value the symbols' links match. {1} is x, {2} the mark and {3} the apparent
            // load.
            string socket = @"{{ ""id"": {0}, ""class"": ""FamilyInstance"", ""type"": 50, ""category"": ""OST_ElectricalFixtures"", ""level"": 10, ""point"": [{1}, 0.0, 1.0],
      ""uniqueId"": ""socket-{0}"", ""parameters"": {{ ""ALL_MODEL_MARK"": ""{2}"", ""Apparent Load"": {3}, ""ALL_MODEL_INSTANCE_COMMENTS"": """" }} }},";
            // The three settings rows are, in order, the mark-to-Label, load-to-Load and
            // comments-from-Note mappings. Their last three fields differ per row.
            return new Host(@"{ ""activeView"": " + activeView + @", ""selection"": [" + selection + @"], ""elements"": [
    { ""id"": 1, ""class"": ""ProjectInfo"", ""parameters"": { ""PROJECT_DATASET"": ""Office"",
      ""PROJECT_SCHEMATIC_SETTINGS"": ""-2001060\tALL_MODEL_MARK\tI\tLabel\tI\t1\t0\t1\n-2001060\tApparent Load\tI\tLoad\tI\t1\t1\t0\n-2001060\tALL_MODEL_INSTANCE_COMMENTS\tI\tNote\tI\t0\t0\t0"" } },
    { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
    { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"" } },
    { ""id"": 23, ""class"": ""ViewDrafting"", ""name"": ""Schematic"", ""props"": { ""viewType"": ""DraftingView"" } },
    { ""id"": 50, ""class"": ""FamilySymbol"", ""name"": ""Socket"", ""category"": ""OST_ElectricalFixtures"" },
    { ""id"": 60, ""class"": ""FamilySymbol"", ""name"": ""Socket Symbol"", ""category"": ""OST_DetailComponents"" },
    { ""id"": 61, ""class"": ""FamilySymbol"", ""name"": ""Outlet Symbol"", ""category"": ""OST_DetailComponents"" },
    { ""id"": 290, ""class"": ""GroupType"", ""name"": ""Sockets"" },
    { ""id"": 300, ""class"": ""Group"", ""type"": 290, ""uniqueId"": ""group-300"", ""props"": { ""members"": [201, 202] } },
    { ""id"": 390, ""class"": ""GroupType"", ""name"": ""Symbols"" },
    { ""id"": 310, ""class"": ""Group"", ""type"": 390, ""ownerView"": 23, ""props"": { ""members"": [400, 403] } },
    { ""id"": 500, ""class"": ""FamilyInstance"", ""type"": 60, ""category"": ""OST_DetailComponents"", ""ownerView"": 23, ""curve"": [[0.0, 0.0, 0.0], [10.0, 0.0, 0.0]] },
    { ""id"": 501, ""class"": ""DetailLine"", ""category"": ""OST_Lines"", ""ownerView"": 23, ""curve"": [[10.0, 0.0, 0.0], [20.0, 0.0, 0.0]],
      ""parameters"": { ""SchematicLinkParamId"": ""socket-202"", ""Label"": ""L1"" } },"
  + string.Format(socket, 200, "0.0", "S-1", "200.0") + string.Format(socket, 201, "10.0", "S-2", "150.0") + string.Format(socket, 202, "12.0", "S-3", "100.0")
  + string.Format(symbol, 400, 60, "0.0, 0.0", "socket-200", "kitchen") + string.Format(symbol, 401, 60, "10.0, 0.0", "group-300", "")
  + string.Format(symbol, 402, 60, "20.0, 5.0", "socket-gone", "") + string.Format(symbol, 403, 61, "20.0, 0.0", "", "")
  + string.Format(symbol, 404, 60, "10.0, -6.0", "socket-201", "hall") + @"
  ], ""picks"": [" + picks + "] }");
        }

        /// <summary>
        /// AsValueString gives display text, so loads compare as strings such as "200".
        /// </summary>
        private static string Value(Host host, long id, string name) => host.Get<Element>(id).LookupParameter(name).AsValueString();

        /// <summary>
        /// Returns the start and end points of a curve-based element, in that order.
        /// </summary>
        private static XYZ[] Ends(Host host, long id) => new[] { 0, 1 }.Select(i => ((LocationCurve)host.Get<Element>(id).Location).Curve.GetEndPoint(i)).ToArray();

        private static XYZ Point(Host host, long id) => ((LocationPoint)host.Get<Element>(id).Location).Point;

        [Fact]
        public void UpdateCopiesTheMappedValuesEachWayAndSumsAGroupsValues()
        {
            Host host = Model();
            // A single update run fills every linked symbol and writes notes back to the sockets.
            Assert.Equal(Result.Succeeded, host.Run(new CExtUpdateSchematicDiagram(), out _));

            // 400 from socket 200, and 403 too, in 400's symbol group; 401 sums the group's sockets; notes go to the sockets.
            Assert.Equal(new[] { "S-1", "200", "S-1", "250", "S-2", "150" },
                new[] { Value(host, 400, "Label"), Value(host, 400, "Load"), Value(host, 403, "Label"), Value(host, 401, "Load"), Value(host, 404, "Label"), Value(host, 404, "Load") });
            Assert.Equal(new[] { "kitchen", "hall", "" }, new long[] { 200, 201, 202 }.Select(id => Value(host, id, "ALL_MODEL_INSTANCE_COMMENTS")));
            // Symbol 401 stands for the group, and the group's mark is not written to its Label.
            Assert.Equal("", Value(host, 401, "Label"));
        }

        [Fact]
        public void UpdateNeedsMappingsAndADraftingView()
        {
            // A floor plan as the active view cancels the update.
            Host host = Model(activeView: 20);
            Assert.Equal(Result.Cancelled, host.Run(new CExtUpdateSchematicDiagram(), out _));
            host = Model();
            using (Transaction t = new Transaction(host.Doc, "test"))
            {
                t.Start();
                // Clearing the settings text leaves no mappings, so the update is cancelled and
                // 400's Label stays empty.
                host.Doc.ProjectInformation.LookupParameter("PROJECT_SCHEMATIC_SETTINGS").Set("");
                t.Commit();
            }
            Assert.Equal(Result.Cancelled, host.Run(new CExtUpdateSchematicDiagram(), out _));
            Assert.Equal("", Value(host, 400, "Label"));
        }

        [Fact]
        public void MoveStretchesTheLinesEndingAtTheSymbolAndAlignLinesItUpByTheShorterMove()
        {
            // Picks in order: the symbol to move (401), the from point and the to point for Move,
            // then the reference symbol (400) and the symbols to align for Align.
            Host host = Model(@"{ ""element"": 401 }, { ""point"": [10.0, 0.0, 0.0] }, { ""point"": [10.0, 4.0, 0.0] }, { ""element"": 400 }, { ""elements"": [401, 404] }");
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicMove(), out _));
            Assert.True(Point(host, 401).IsAlmostEqualTo(new XYZ(10, 4, 0)));
            Assert.True(Ends(host, 500)[1].IsAlmostEqualTo(new XYZ(10, 4, 0)) && Ends(host, 500)[0].IsAlmostEqualTo(XYZ.Zero));
            Assert.True(Ends(host, 501)[0].IsAlmostEqualTo(new XYZ(10, 4, 0)) && Ends(host, 501)[1].IsAlmostEqualTo(new XYZ(20, 0, 0)));

            // 401 is 10 off 400's column and 4 off its row: back into the row; 404 is 6 off the row and 10 off the column: into the row.
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicAlign(), out _));
            Assert.True(Point(host, 401).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            Assert.True(Point(host, 404).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            // Aligning also moves the end of wire 500 that is attached to 401.
            Assert.True(Ends(host, 500)[1].IsAlmostEqualTo(new XYZ(10, 0, 0)));
        }

        [Fact]
        public void MatchPropertiesGivesTypeAndValuesButKeepsTheLink()
        {
            Host host = Model(@"{ ""element"": 404 }, { ""elements"": [403, 400] }");
            // 404 is the source. 403 takes its type 60, and both targets take its Note "hall".
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicMatchProperties(), out _));
            Assert.Equal(60, host.Get<Element>(403).GetTypeId().Value);
            Assert.Equal(new[] { "hall", "hall" }, new[] { Value(host, 403, "Note"), Value(host, 400, "Note") });
            // Each target's link is left as it was: 403 stays unlinked and 400 stays linked to
            // socket-200.
            Assert.Equal(new[] { "", "socket-200" }, new[] { Value(host, 403, "SchematicLinkParamId"), Value(host, 400, "SchematicLinkParamId") });
        }

        [Fact]
        public void SplitCutsALineWherePickedAndBothPartsKeepItsValues()
        {
            Host host = Model(@"{ ""element"": 501, ""point"": [14.0, 1.0, 0.0] }, { ""element"": 501, ""point"": [10.0, 0.0, 0.0] }");
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicSplit(), out _));
            DetailLine rest = new FilteredElementCollector(host.Doc).OfClass(typeof(DetailLine)).Cast<DetailLine>().Single(l => l.Id.Value != 501);
            // The original keeps the part from 10 to 14. A new line from 14 to 20 copies the link
            // and the Label.
            Assert.True(Ends(host, 501)[1].IsAlmostEqualTo(new XYZ(14, 0, 0)));
            Assert.True(Ends(host, rest.Id.Value)[0].IsAlmostEqualTo(new XYZ(14, 0, 0)) && Ends(host, rest.Id.Value)[1].IsAlmostEqualTo(new XYZ(20, 0, 0)));
            Assert.Equal(new[] { "socket-202", "L1" }, new[] { Value(host, rest.Id.Value, "SchematicLinkParamId"), Value(host, rest.Id.Value, "Label") });

            // At an end there is nothing to split.
            Assert.Equal(Result.Cancelled, host.Run(new CExtSchematicSplit(), out _));
        }

        [Fact]
        public void CreateAssemblyTakesTheModelElementsTheSymbolsStandFor()
        {
            // 400 and 404 stand for sockets 200 and 201, and 403 has no link. The assembly
            // therefore holds only 200 and 201 and is named by the electrical fixtures category.
            Host host = Model(@"{ ""elements"": [400, 404, 403] }");
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicCreateAssembly(), out _));
            AssemblyInstance assembly = new FilteredElementCollector(host.Doc).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().Single();
            Assert.Equal(new long[] { 200, 201 }, assembly.GetMemberIds().Select(id => id.Value));
            Assert.Equal((long)BuiltInCategory.OST_ElectricalFixtures, assembly.NamingCategoryId.Value);
        }

        [Fact]
        public void ShowLinkOpensTheSymbolsViewAndDeleteObjectDeletesTheElementWithItsSymbols()
        {
            Host host = Model(@"{ ""element"": 201 }", activeView: 20);
            // Picking socket 201 in the plan view opens drafting view 23 and selects 404, its
            // direct symbol. It does not select 401, which links to the group containing 201.
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicShowLink(), out _));
            Assert.Equal(23, host.Doc.ActiveView.Id.Value);
            Assert.Equal(new long[] { 404 }, host.UIApp.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value));

            // The selected symbol stands for socket 201: both go, the group's symbol 401 stays.
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicDeleteObject(), out _));
            Assert.Null(host.Doc.GetElement(new ElementId(201)));
            Assert.Null(host.Doc.GetElement(new ElementId(404)));
            Assert.NotNull(host.Doc.GetElement(new ElementId(401)));
        }

        [Fact]
        public void UnlinkEndsAModelElementsLinksAndRepairEndsTheBrokenOnes()
        {
            Host host = Model(@"{ ""element"": 200 }", activeView: 20);
            // Picking socket 200 clears the link on 400, its symbol.
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicUnlinker(), out _));
            Assert.Equal("", Value(host, 400, "SchematicLinkParamId"));

            // Repair clears only 402, whose target socket-gone does not exist, and selects it.
            // Links to the group and to socket 201 are kept.
            Assert.Equal(Result.Succeeded, host.Run(new CExtSchematicRepairLinks(), out _));
            Assert.Equal(new[] { "", "group-300", "socket-201" }, new long[] { 402, 401, 404 }.Select(id => Value(host, id, "SchematicLinkParamId")));
            Assert.Equal(new long[] { 402 }, host.UIApp.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value));
        }

        [Fact]
        public void SettingsReachItsWindowAndItsEditorAddsChecksAndKeepsMappings()
        {
            Host host = Model();
            // The settings command fails once it reaches its WPF window, but the view model can
            // still be built and driven directly.
            Assert.Equal(Result.Failed, host.Run(new CExtSchematicSettings(), out string message));
            Assert.Contains("PresentationFramework", message);

            SchematicSettingsVM vm = new SchematicSettingsVM(host.Doc);
            Assert.Equal(3, vm.Mappings.Count);
            // Mappings read from the settings resolve their model parameter to a parameter
            // instance.
            Assert.NotNull(vm.Mappings[0].LocalParameter.parameterInstance);
            ParameterMappingEditVM editor = vm.Editor;

            // A new mapping of the sockets' mark to the symbols' Note, which no mapping writes yet.
            vm.NewCommand.Execute(null);
            // New opens the editor. Accept cannot run until a category, a model parameter and a
            // target are all chosen.
            Assert.True(editor.IsOpen);
            editor.CategoryList.Items.Single(c => c.Text1 == "ElectricalFixtures").IsSelected = true;
            editor.ModelParameters.ParameterListVm.Items.Single(p => p.Text1 == "ALL_MODEL_MARK").IsActive = true;
            Assert.False(editor.AcceptCommand.CanExecute(null));

            // Label is the first mapping's target already: refused.
            editor.SchematicParameters.ParameterListVm.Items.Single(p => p.Text1 == "Label").IsActive = true;
            // Choosing Label for the same category repeats the first mapping's target. The editor
            // stays open and shows the error.
            editor.AcceptCommand.Execute(null);
            Assert.True(editor.IsOpen);
            Assert.Equal("Selected category & target combination already exists.", editor.ErrorTxt);
            editor.SchematicParameters.ParameterListVm.Items.Single(p => p.Text1 == "Label").IsActive = false;
            editor.SchematicParameters.ParameterListVm.Items.Single(p => p.Text1 == "Note").IsActive = true;
            // Switching the target to Note is accepted, which closes the editor and adds a fourth
            // mapping.
            editor.AcceptCommand.Execute(null);
            Assert.False(editor.IsOpen);
            Assert.Equal(4, vm.Mappings.Count);

            // Delete the summing one, keep, read back.
            vm.SelectedMapping = vm.Mappings[1];
            vm.DeleteCommand.Execute(null);
            Assert.True(vm.save());
            Assert.Equal(new[] { "ALL_MODEL_MARK>Label", "Note>ALL_MODEL_INSTANCE_COMMENTS", "ALL_MODEL_MARK>Note" },
                CRevSchematicSettings.read(host.Doc).Select(m => { m.GetParameterIds(out string s, out string t); return s + ">" + t; }));
        }

        [Fact]
        public void AMappingOpensWithItsOwnParametersTicked()
        {
            SchematicSettingsVM vm = new SchematicSettingsVM(Model().Doc);
            ParameterMappingEditVM editor = vm.Editor;
            // Concat is lazy, so each query later in the test sees the current IsActive flags.
            var parameters = editor.ModelParameters.ParameterListVm.Items.Concat(editor.SchematicParameters.ParameterListVm.Items);
            vm.SelectedMapping = vm.Mappings[0];

            vm.EditCommand.Execute(null);
            // Editing the first mapping ticks only its own two parameters. After Cancel, New
            // starts with nothing ticked.
            Assert.Equal(new[] { "ALL_MODEL_MARK", "Label" }, parameters.Where(p => p.IsActive).Select(p => p.Text1));
            editor.CancelCommand.Execute(null);
            vm.NewCommand.Execute(null);
            Assert.Empty(parameters.Where(p => p.IsActive));
            // Ticking a model parameter makes it the editor mapping's LocalParameter, and
            // unticking it sets that back to null.
            parameters.First(p => p.Text1 == "ALL_MODEL_MARK").IsActive = true;
            Assert.Equal("ALL_MODEL_MARK", editor.Mapping.LocalParameter.Text1);
            parameters.First(p => p.Text1 == "ALL_MODEL_MARK").IsActive = false;
            Assert.Null(editor.Mapping.LocalParameter);
        }

        [Fact]
        public void AMappingsGroupOptionsNeedInstanceNumbersAndOnlyGoFromTheModel()
        {
            Host host = Model();
            Element socket = host.Get<Element>(200), symbol = host.Get<Element>(400);
            // Parameter item view models are built from socket 200 and symbol 400 directly.
            CRevParameterItemVM load = new CRevParameterItemVM(socket.LookupParameter("Apparent Load"), true);
            CRevParameterItemVM mark = new CRevParameterItemVM(socket.LookupParameter("ALL_MODEL_MARK"), true);
            CRevParameterItemVM symbolLoad = new CRevParameterItemVM(symbol.LookupParameter("Load"), true);
            CRevParameterItemVM symbolLabel = new CRevParameterItemVM(symbol.LookupParameter("Label"), true);
            SimpleItemVM sockets = new CRevCategoryItemVM("Sockets", (long)BuiltInCategory.OST_ElectricalFixtures);

            // With the fourth argument true, summing a number into a number is compatible. Summing
            // the text mark into Label fails and sets GroupErrorDatatype.
            Assert.True(new ParameterMapItemVM(sockets, load, symbolLoad, true, false).CheckParameterCompatibility());
            ParameterMapItemVM textSum = new ParameterMapItemVM(sockets, mark, symbolLabel, true, false);
            Assert.False(textSum.CheckParameterCompatibility());
            Assert.True(textSum.GroupErrorDatatype);

            // Numbers to text only warn from the model; the other way a text to a number warns.
            ParameterMapItemVM toText = new ParameterMapItemVM(sockets, load, symbolLabel, false, false);
            Assert.True(toText.CheckParameterCompatibility() && !toText.WarnDatatype);
            toText.SwitchDirection.Execute(null);
            Assert.True(toText.CheckParameterCompatibility() && toText.WarnDatatype);
            // After the switch, the sum option is hidden and cannot be turned on: setting
            // SumGroupValue leaves it false.
            Assert.False(toText.IsSumGroupValueVisible);
            toText.SumGroupValue = true;
            Assert.False(toText.SumGroupValue);
            // The mapping applies to socket 200 but not to group 300.
            Assert.True(CRevSchematicDiagram.applies(toText, socket));
            Assert.False(CRevSchematicDiagram.applies(toText, host.Get<Element>(300)));
        }
    }
}
