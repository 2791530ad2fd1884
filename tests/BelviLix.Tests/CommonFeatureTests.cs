/*
 * Tests the selection-area, selection-filter and level-of-detail features below their WPF windows
 * on one model. Model places selection-area instance 42 of family "A - Hall", whose symbol holds
 * the code, description, coverage, pick type, top level and size that the area code reads back.
 * The first test runs the commands, which fail once they reach their window. The other tests build
 * a view model, set its properties as a user would, and call ConfirmOnOK, save, editArea or apply
 * directly.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    public class CommonFeatureTests
    {
        /// <summary>Two levels, a 3D view with its section box on, ducts of two types and an area "A - Hall".</summary>
        private const string Model = @"{
  ""activeView"": 20, ""selection"": [100, 101, 102],
  ""elements"": [
    { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
    { ""id"": 11, ""class"": ""Level"", ""name"": ""Level 2"", ""props"": { ""elevation"": 10.0 } },
    { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"" } },
    { ""id"": 22, ""class"": ""View3D"", ""name"": ""{3D}"", ""props"": { ""sectionBox"": [[1.0, 2.0, 0.0], [5.0, 8.0, 9.0]], ""sectionBoxActive"": true } },
    { ""id"": 30, ""class"": ""DuctType"", ""name"": ""Rectangular"" },
    { ""id"": 31, ""class"": ""DuctType"", ""name"": ""Round"" },
    { ""id"": 100, ""class"": ""Duct"", ""type"": 30, ""level"": 10, ""curve"": [[0.0, 0.0, 9.0], [20.0, 0.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 2.0, ""RBS_CURVE_HEIGHT_PARAM"": 1.0 } },
    { ""id"": 101, ""class"": ""Duct"", ""type"": 30, ""level"": 10, ""curve"": [[20.0, 0.0, 9.0], [20.0, 15.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 2.0, ""RBS_CURVE_HEIGHT_PARAM"": 1.0 } },
    { ""id"": 102, ""class"": ""Duct"", ""type"": 31, ""level"": 10, ""curve"": [[0.0, 5.0, 9.0], [9.0, 5.0, 9.0]], ""parameters"": { ""RBS_CURVE_DIAMETER_PARAM"": 1.0 } },
    { ""id"": 40, ""class"": ""Family"", ""name"": ""A - Hall"", ""category"": ""OST_GenericModel"" },
    { ""id"": 41, ""class"": ""FamilySymbol"", ""name"": ""Selection Area"", ""category"": ""OST_GenericModel"", ""props"": { ""family"": 40 },
      ""parameters"": { ""Selection Area Code"": ""A"", ""Selection Area Description"": ""Hall"", ""Selection Area Coverage"": 1, ""Selection Area Pick Type"": 1,
        ""Top Level"": { ""id"": 11 }, ""Top Offset"": 0.0, ""Bottom Offset"": 0.0, ""Width"": 4.0, ""Depth"": 3.0, ""Height"": 10.0 } },
    { ""id"": 42, ""class"": ""FamilyInstance"", ""type"": 41, ""level"": 10, ""point"": [2.0, 2.0, 0.0] }
  ] }";

        [Theory]
        [InlineData(typeof(CExtSelectionArea))]
        [InlineData(typeof(CExtGenericSelectionFilter))]
        [InlineData(typeof(CExtLodSelection))]
        public void ACommandBuildsItsViewModelAndReachesItsWindow(System.Type command)
        {
            Host host = new Host(Model);

            // WPF does not run under Mono: the window is as far as the command gets here.
            Assert.Equal(Result.Failed, host.Run((IExternalCommand)System.Activator.CreateInstance(command), out string message));
            // The exception text returned as the message names WPF's PresentationFramework
            // assembly.
            Assert.Contains("PresentationFramework", message);
        }

        [Fact]
        public void TheSelectionFilterKeepsTheTickedGroupsSelected()
        {
            Host host = new Host(Model);
            // The view model groups the selected ducts 100, 101 and 102.
            SelectionFilterVM vm = new SelectionFilterVM(host.Doc, host.UIApp.ActiveUIDocument.Selection.GetElementIds());

            var groups = vm.Groups.Items.Single().Nodes;
            // Each group text shows level, type, size in millimetres and a count. A duct 2 × 1 ft
            // is 609.6 × 304.8 mm, shown as 610x305. The 1 ft round duct is shown as Ø305.
            Assert.Equal(new[] { "Level 1, Rectangular, 610x305 (2)", "Level 1, Round, Ø305 (1)" }, groups.Select(g => g.Text1));
            groups[1].IsChecked = false;

            // Unticking the round group leaves only the two rectangular ducts.
            Assert.Equal(new long[] { 100, 101 }, vm.CheckedElementIds().Select(id => id.Value));
            // The parent stays ticked while one child is ticked and unticks once none is.
            Assert.True(vm.Groups.Items[0].IsChecked);
            groups[0].IsChecked = false;
            Assert.False(vm.Groups.Items[0].IsChecked);
        }

        [Fact]
        public void TheSelectionFilterGroupsBySize()
        {
            // Duct 101 becomes 1 × 0.5 ft, which is 304.8 × 152.4 mm, so it forms its own 305x152
            // group.
            Host host = new Host(Model.Replace(@"[20.0, 15.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 2.0, ""RBS_CURVE_HEIGHT_PARAM"": 1.0",
                @"[20.0, 15.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 1.0, ""RBS_CURVE_HEIGHT_PARAM"": 0.5"));
            SelectionFilterVM vm = new SelectionFilterVM(host.Doc, host.UIApp.ActiveUIDocument.Selection.GetElementIds());

            Assert.Equal(new[] { "Level 1, Rectangular, 305x152 (1)", "Level 1, Rectangular, 610x305 (1)", "Level 1, Round, Ø305 (1)" },
                vm.Groups.Items.Single().Nodes.Select(g => g.Text1));
        }

        [Fact]
        public void ASavedSelectionAreaIsAFamilyOfItsOwnThatCanBeEditedAgain()
        {
            // The queued picks are consumed in order: the box answers defineArea, then element 42
            // answers editArea.
            Host host = new Host(Model.Replace(@"""selection"": [100, 101, 102],", @"""picks"": [ { ""box"": [[10, 20, 0], [14, 26, 0]] }, { ""element"": 42 } ],"));
            UIDocument uiDoc = host.UIApp.ActiveUIDocument;
            // TopOffset is entered as text in millimetres.
            SelectionAreaVM vm = new SelectionAreaVM(host.Doc) { Code = "B", Description = "Office", TopOffset = "-500" };

            Outline outline = SelectionArea.defineArea(uiDoc);
            // ConfirmOnOK refuses until ValidArea is set.
            vm.ValidArea = true;
            Assert.True(vm.ConfirmOnOK());
            FamilyInstance area = SelectionArea.save(host.Doc, vm, outline);

            // The new family is named after the code and description, joined by a dash.
            Assert.Equal("B - Office", area.Symbol.Family.Name);
            // The instance is placed at the outline's minimum corner.
            Assert.True(new XYZ(10, 20, 0).IsAlmostEqualTo(((LocationPoint)area.Location).Point));
            // Expected: 10 ft less 500 mm, 10 − 500/304.8 ≈ 8.360 ft, in internal feet.
            Assert.Equal(10.0 - 500 / 304.8, area.Symbol.LookupParameter("Height").AsDouble(), 6);

            SelectionAreaVM edit = new SelectionAreaVM(host.Doc);
            // editArea takes element 42 from the next pick and fills edit from its symbol's
            // parameters.
            outline = SelectionArea.editArea(uiDoc, edit);
            Assert.Equal(new object[] { "A", "Hall", SelectionArea.CoverageId.Partly, SelectionArea.PickTypeId.BoundingBox, "Level 2" },
                new object[] { edit.Code, edit.Description, edit.Coverage, edit.PickType, edit.TopLevel.Name });
            // The maximum is the instance at 2,2 plus Width 4 and Depth 3, giving 6,5.
            Assert.True(new XYZ(6, 5, 0).IsAlmostEqualTo(outline.MaximumPoint));
        }

        [Fact]
        public void ANewAreaTakesTheFamilyADeletedAreaLeft()
        {
            Host host = new Host(Model);
            using (Transaction t = new Transaction(host.Doc, "delete"))
            {
                t.Start();
                // Deleting instance 42 leaves family 40 "A - Hall" without an instance.
                host.Doc.Delete(new ElementId(42));
                t.Commit();
            }
            SelectionAreaVM vm = new SelectionAreaVM(host.Doc) { Code = "A", Description = "Hall", ValidArea = true };
            // Code A is no longer refused as existing once its instance is gone.
            Assert.True(vm.ConfirmOnOK());

            FamilyInstance area = SelectionArea.save(host.Doc, vm, new Outline(new XYZ(0, 0, 0), new XYZ(2, 3, 0)));
            // save reuses family 40 instead of adding a second family of the same name.
            Assert.Equal(40, area.Symbol.Family.Id.Value);
            // Width is the outline's x extent: 2 − 0 ft.
            Assert.Equal(2.0, area.Symbol.LookupParameter("Width").AsDouble(), 6);
        }

        [Fact]
        public void ASelectionAreaNeedsACodeOfItsOwnAnOutlineAndAHeight()
        {
            Host host = new Host(Model);
            // Sets a blank code and an empty description. Each refusal sets Question and raises
            // AskQuestion.
            SelectionAreaVM vm = new SelectionAreaVM(host.Doc) { Code = " ", Description = "" };
            string question = null;
            // Keeps the last question asked, captured only when AskQuestion turns true.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == "AskQuestion" && vm.AskQuestion) question = vm.Question; };

            // Each step below fixes one problem to reach the next check: code, duplicate, outline,
            // offsets.
            Assert.False(vm.ConfirmOnOK());
            Assert.Equal("The code can not be empty.", question);
            // Lower-case a is refused as the existing code A.
            vm.Code = "a";
            Assert.False(vm.ConfirmOnOK());
            Assert.StartsWith("Selection area already exists.", question);
            vm.Code = "C";
            Assert.False(vm.ConfirmOnOK());
            Assert.StartsWith("Selection area is not defined.", question);
            vm.ValidArea = true;
            // 3100 mm is about 10.17 ft, above the 10 ft top, so the limits cross.
            vm.BottomOffset = "3100";
            Assert.False(vm.ConfirmOnOK());
            Assert.StartsWith("Top limit and Bottom limit with the offsets are not valid.", question);
            // An offset that is not a number gets its own message.
            vm.BottomOffset = "x";
            Assert.False(vm.ConfirmOnOK());
            Assert.StartsWith("Offset for bottom limit is not valid.", question);

            // The area being edited may keep its own code.
            vm.BottomOffset = "0";
            vm.Code = "A";
            vm.Description = "Hall";
            // Editing instance 42 lets its own code A pass the duplicate check.
            vm.EditableArea = host.Get<FamilyInstance>(42);
            Assert.True(vm.ConfirmOnOK());
        }

        [Fact]
        public void LodSelectionGivesTheTickedViewsTheLevelOfDetailAndKeepsThem()
        {
            Host host = new Host(Model);
            // null means there are no kept selections to restore.
            LodSelectionVM vm = new LodSelectionVM(host.Doc, null);
            Assert.Equal(new[] { "{3D}", "Level 1" }, vm.Views.Select(v => v.Text1));
            vm.Views[0].IsSelected = true;
            // Fine is picked by its text from the offered levels.
            vm.SelectedDetailLevel = vm.DetailLevels.Single(l => l.Text1 == "Fine");

            Assert.True(LodSelection.apply(host.Doc, vm));

            // Only ticked view 22 changes; view 20 stays at Medium.
            Assert.Equal(ViewDetailLevel.Fine, host.Get<View>(22).DetailLevel);
            Assert.Equal(ViewDetailLevel.Medium, host.Get<View>(20).DetailLevel);
            // apply kept the ticked views in selectionsFile, which load reads back.
            var kept = Welvidor.BelviLix.Interop.SerializeXml.CRevSerializeXmlBase.load<CRevLODViewSelections>(LodSelection.selectionsFile);
            // A view model built with the kept selections ticks the 3D view again.
            Assert.True(new LodSelectionVM(host.Doc, kept).Views[0].IsSelected);
            vm.Views[0].IsSelected = false;
            // With no view ticked, apply returns false.
            Assert.False(LodSelection.apply(host.Doc, vm));
        }
    }
}
