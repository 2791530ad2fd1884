/*
 * Tests for the plug-in commands and the wizard, view-manager and duct-tool view models, run
 * against a simulated Revit host loaded from a JSON example model. Each test opens a fresh Host,
 * either as it is or with its picks list replaced. It then drives a view model the way its window
 * would: initialise, edit rows, Apply. It then raises Idling so the applied changes reach the
 * document. View-manager tests first run the manager's private static InitData by reflection and
 * only then read StaticData lists such as ViewTypes and ScopeBoxs. Lengths entered in millimetres
 * are checked in the document's feet by dividing by 304.8.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using BelviLix.Modify.UI.ViewModels;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;
using BelviLixModifyUtility;
using NorroVan.Models;
using NorroVan.Utils;
using NorroVan.ViewModels.ViewManager;
using SelvaLin;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>The other plug-ins on examples/RevitHost/other-plugins-model.json.</summary>
    public class OtherPluginTests
    {
        /// <summary>
        /// Reads the example model from the repository, five directories above the test binary.
        /// When picks is given, the text from the first "picks" key to the end is cut off and
        /// replaced by "picks": &lt;picks&gt; }. The picks key must therefore be the model's last
        /// member, and picks must be a JSON value such as "[ { \"element\": 122 } ]".
        /// </summary>
        private static Host open(string picks = null)
        {
            string json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost/other-plugins-model.json"));
            // With picks null the model is used unchanged and interactive picks get whatever it
            // already lists.
            return new Host(picks == null ? json : json.Substring(0, json.IndexOf("\"picks\"")) + "\"picks\": " + picks + " }");
        }

        /// <summary>
        /// Builds a wizard page as its window does. UIDoc and an ExternalEventHelper on the host's
        /// UI application are both set before InitData loads the page's lists, because InitData
        /// runs against them.
        /// </summary>
        private static T page<T>(Host host) where T : ProjectWizardBaseVm, new()
        {
            T vm = new T { UIDoc = host.UIApp.ActiveUIDocument, ExternalEventHelper = new ExternalEventHelper(host.UIApp) };
            vm.InitData();
            return vm;
        }

        /// <summary>The view manager's lists of the project, as its window gets them.</summary>
        private static void initData(Document doc) => typeof(ViewManagerVm).GetMethod("InitData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { doc });

        /// <summary>
        /// A command with no real WPF may either return Failed with a message or throw. Either
        /// outcome passes only if the message names the PresentationFramework assembly, which marks
        /// that the command got as far as building its window.
        /// </summary>
        [Theory]
        [InlineData(typeof(NorroVan.SelectedView))]
        [InlineData(typeof(NorroVan.ViewManagerCommand))]
        [InlineData(typeof(CExtProjectWizard))]
        [InlineData(typeof(CExtGenericAHU))]
        [InlineData(typeof(CExtSegmentAdjustment))]
        public void ACommandReachesItsWindow(Type command)
        {
            Host host = open();
            string message = "";
            try
            {
                // If Run returned anything but Failed, the xUnit exception thrown here is caught
                // too, and its message fails the Contains check below.
                Assert.Equal(Result.Failed, host.Run((IExternalCommand)Activator.CreateInstance(command), out message));
            }
            catch (Exception e)
            {
                message = e.Message;
            }
            Assert.Contains("PresentationFramework", message);
        }

        [Fact]
        public void TheLevelsPageDuplicatesALevelAndAppliesItWithItsFloorPlan()
        {
            Host host = open();
            ProjectWizardLevelsVM vm = page<ProjectWizardLevelsVM>(host);
            // Levels are listed highest first, and Apply stays disabled until something is edited.
            Assert.Equal(new[] { "Level 2", "Level 1" }, vm.ListOfLevels.Select(l => l.Name));
            Assert.False(vm.IsApplyBtnEnable);
            // A level removed and then undone is no longer deleted on Apply.
            vm.SelectedItems = new ArrayList { vm.ListOfLevels[1] };
            vm.RemoveCmd.Execute(null);
            vm.UndoChanges(null);
            Assert.Empty(vm.ListOfRemovedLevelsElementId);
            // The duplicate takes the source name with " (2)" appended and is listed above it, as
            // the next assertion shows.
            vm.DuplicateCmd.Execute(vm.ListOfLevels[0]);
            ProjectWizardLevel copy = vm.ListOfLevels.Single(l => l.Name == "Level 2 (2)");
            // Elevation is entered in millimetres; the document stores 7000 / 304.8, about 22.966
            // ft.
            copy.Elevation = 7000;
            copy.Storey = false;
            Assert.True(vm.IsApplyBtnEnable);
            Assert.Equal(new[] { "Level 2 (2)", "Level 2", "Level 1" }, vm.ListOfLevels.Select(l => l.Name));
            vm.ApplyChanges(null);
            // Apply only queues the work; the level is created when the host raises Idling.
            host.UIApp.RaiseIdling();
            Level level = new FilteredElementCollector(host.Doc).OfClass(typeof(Level)).Cast<Level>().Single(l => l.Name == "Level 2 (2)");
            Assert.Equal(7000 / 304.8, level.Elevation, 6);
            Assert.Equal(0, level.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY).AsInteger());
            // A valid associated plan view id shows that the new level got its floor plan on
            // Apply.
            Assert.NotEqual(ElementId.InvalidElementId, level.FindAssociatedPlanViewId());
            // After a successful Apply the page has no pending changes, so the button is disabled
            // again.
            Assert.False(vm.IsApplyBtnEnable);
        }

        [Fact]
        public void TheGridsPageListsGridsNaturallyRenamesAndRemoves()
        {
            Host host = open();
            ProjectWizardGridsVM grids = page<ProjectWizardGridsVM>(host);
            // Grids come back in natural name order.
            Assert.Equal(new[] { "A", "B" }, grids.ListGridInfos.Select(g => g.Name));
            grids.ListGridInfos[1].Name = "C";
            Assert.Equal("C", grids.ListGridInfos[1].Name);
            // A rename alone is enough to enable Apply.
            Assert.True(grids.IsApplyBtnEnable);
            grids.SelectedItems = new ArrayList { grids.ListGridInfos[0] };
            grids.RemoveCmd.Execute(null);
            // Removing row A records its element id, 12, for deletion on Apply.
            Assert.Equal(new[] { new ElementId(12) }, grids.ListOfRemovedId);
            // Undone, the grid is back and no longer deleted on Apply.
            grids.UndoChanges(null);
            Assert.Equal(new[] { "A", "B" }, grids.ListGridInfos.Select(g => g.Name));
            Assert.Empty(grids.ListOfRemovedId);
        }

        [Fact]
        public void TheScopeBoxesPageRenamesPinsAndDeletes()
        {
            Host host = open();
            ProjectWizardScopeBoxesVm vm = page<ProjectWizardScopeBoxesVm>(host);
            // The model holds exactly one scope box, element 9, when the page opens.
            ScopeBoxesModel zone = vm.ListGridInfos.Single();
            // A box drawn with Revit's own tool after the page opened is kept on Apply.
            ElementId drawn;
            // The copy is made in a transaction of the test's own, so the page's list does not
            // contain it.
            using (Transaction t = new Transaction(host.Doc, "Scope Box"))
            {
                t.Start();
                drawn = ElementTransformUtils.CopyElement(host.Doc, new ElementId(9), new XYZ(50, 0, 0)).Single();
                t.Commit();
            }
            zone.Name = "Zone B";
            vm.SelectedItems = new ArrayList { zone };
            // PinCommand toggles the row's pin; here it pins the box before Apply.
            vm.PinCommand.Execute(zone);
            Assert.True(vm.IsApplyBtnEnable);
            vm.ApplyChanges(null);
            host.UIApp.RaiseIdling();
            Element box = host.Doc.GetElement(new ElementId(9));
            // The new name is written to the box's VOLUME_OF_INTEREST_NAME parameter.
            Assert.Equal("Zone B", box.get_Parameter(BuiltInParameter.VOLUME_OF_INTEREST_NAME).AsString());
            Assert.True(box.Pinned);
            // A pinned box can't be removed; unpinned it can.
            vm.SelectedItems = new ArrayList(vm.ListGridInfos);
            vm.RemoveCmd.Execute(null);
            // The list still holds only the pinned box, so the remove request leaves it in place.
            Assert.Single(vm.ListGridInfos);
            // A second PinCommand on the same row unpins it, which lets the next remove take it
            // out.
            vm.PinCommand.Execute(vm.ListGridInfos[0]);
            vm.RemoveCmd.Execute(null);
            Assert.Empty(vm.ListGridInfos);
            vm.ApplyChanges(null);
            host.UIApp.RaiseIdling();
            Assert.Null(host.Doc.GetElement(new ElementId(9)));
            // Apply deletes only the removed row's element, so the box copied outside the page
            // survives.
            Assert.NotNull(host.Doc.GetElement(drawn));
        }

        [Fact]
        public void TheSpacesPageRenamesAndRemovesSpaces()
        {
            Host host = open();
            ProjectWizardSpacesVm vm = page<ProjectWizardSpacesVm>(host);
            // Spaces 1 and 2 are elements 140 and 141 in the model.
            Assert.Equal(new[] { "1", "2" }, vm.ListSpaceInfos.Select(s => s.Number));
            vm.ListSpaceInfos[0].Name = "Office";
            vm.SelectedItems = new ArrayList { vm.ListSpaceInfos[1] };
            vm.RemoveCmd.Execute(null);
            vm.ApplyChanges(null);
            host.UIApp.RaiseIdling();
            // A space's name is stored in the ROOM_NAME parameter.
            Assert.Equal("Office", host.Doc.GetElement(new ElementId(140)).get_Parameter(BuiltInParameter.ROOM_NAME).AsString());
            Assert.Null(host.Doc.GetElement(new ElementId(141)));
            Assert.Single(vm.ListSpaceInfos);
        }

        [Fact]
        public void TheViewManagerSavesRenamedNewAndDeletedViews()
        {
            Host host = open();
            Document doc = host.Doc;
            // Fills the static lists read by the rows below, such as StaticData.ViewTypes.
            initData(doc);
            ViewManagerDraftingViews tab = new ViewManagerDraftingViews { Doc = doc };
            ViewManagerBaseModel notes = new ViewManagerBaseModel((View)doc.GetElement(new ElementId(23))) { Name = new SimpleItemData<string>("Notes"), ViewScale = new SimpleItemData<int>(50) };
            // Called before the rename, so the row records the view's own values and the later
            // name change counts as an edit.
            notes.SaveDefaultValue();
            notes.Name.Data = "General Notes";
            // A row marked IsNew with the drafting view type is created as a new view by
            // SaveModels.
            ViewManagerBaseModel added = new ViewManagerBaseModel
            {
                Name = new SimpleItemData<string>("Details"), IsNew = true,
                FloorPlanTypeSelected = StaticData.ViewTypes.Single(t => t.Data.ViewFamily == ViewFamily.Drafting),
                ViewScale = new SimpleItemData<int>(20),
            };
            // A row marked IsDeleted deletes its view, element 24, on save.
            ViewManagerBaseModel gone = new ViewManagerBaseModel((View)doc.GetElement(new ElementId(24))) { Name = new SimpleItemData<string>("Section 1"), IsDeleted = true };
            // SaveModels is called directly here, so the test supplies the transaction it writes
            // in.
            using (Transaction t = new Transaction(doc, "View Manager"))
            {
                t.Start();
                Assert.True(tab.SaveModels(new List<ViewManagerBaseModel> { notes, added, gone }));
                t.Commit();
            }
            Assert.Equal("General Notes", doc.GetElement(new ElementId(23)).Name);
            View details = doc.GetElements<ViewDrafting>().Single(v => v.Name == "Details");
            Assert.Equal(20, details.get_Parameter(BuiltInParameter.VIEW_SCALE).AsInteger());
            Assert.Null(doc.GetElement(new ElementId(24)));
        }

        [Fact]
        public void AViewTemplateLocksTheParametersItControlsAndGivesTheirValues()
        {
            Host host = open();
            initData(host.Doc);
            View template = (View)host.Doc.GetElement(new ElementId(25));
            ViewManagerBaseModel row = new ViewManagerBaseModel((View)host.Doc.GetElement(new ElementId(24))) { Name = new SimpleItemData<string>("Section 1") };
            // Element 25 is a view template; once assigned, the parameters it controls read false
            // in ParamValues, meaning locked, and take the template's values.
            row.ViewTemplateSelected = new SimpleItemData<View>(template);
            Assert.False(row.ParamValues["ViewScale"]);
            Assert.False(row.ParamValues["DetailedLevel"]);
            Assert.True(row.ParamValues["TitleOnSheet"]);
            Assert.Equal(50, row.ViewScale.Data);
            Assert.Equal(3, row.DetailedLevel.Data);
            // Clearing the template with a null view unlocks the scale again.
            row.ViewTemplateSelected = new SimpleItemData<View>(null);
            Assert.True(row.ParamValues["ViewScale"]);
        }

        [Fact]
        public void NewViewNamesJoinTypeAddedNameAndScopeBoxAndShowThoseInUse()
        {
            Host host = open();
            initData(host.Doc);
            // RepeatNamePredicate marks which proposed names already exist; here it matches only
            // the plain name.
            Create3DViewVm vm = new Create3DViewVm { AdditionalName = "North", RepeatNamePredicate = n => n == "3D View - North" };
            // Selecting this scope box adds a second name that ends with the box's name, "Zone A".
            StaticData.ScopeBoxs[1].IsSelected = true;
            Assert.Equal(new[] { "3D View - North", "3D View - North - Zone A" }, vm.NewNames());
            Assert.Equal(new[] { true, false }, vm.Results().Select(r => r.IsRepeat));
        }

        [Fact]
        public void AGenericAHUKeepsItsDataAndIsPickedAndReported()
        {
            // The single prepared pick returns element 122 the first time a pick is made.
            Host host = open("[ { \"element\": 122 } ]");
            FamilyInstance unit = host.Get<FamilyInstance>(122);
            GenericAHUData data = new GenericAHUData { UnitName = "AHU 1", Length = 3000, Width = 1000, Height = 1500 };
            data.SupplyAirConnection.Flow = 1800;
            using (Transaction t = new Transaction(host.Doc, "GAHU"))
            {
                t.Start();
                // The data is saved on the instance inside the test's transaction and read back
                // from the picked instance below.
                Assert.True(GAHUDataUtility.SaveGenericAHUData(unit, data));
                t.Commit();
            }
            FamilyInstance picked = GAHUUtility.PickSingleGAHU(host.UIApp.ActiveUIDocument, "");
            Assert.True(GAHUUtility.IsUniqueFamilyInstance(picked));
            Assert.Equal(1800, GAHUDataUtility.GetGenericAHUData(picked).SupplyAirConnection.Flow);
            // With the prepared pick used up, a second pick returns null.
            Assert.Null(GAHUUtility.PickSingleGAHU(host.UIApp.ActiveUIDocument, ""));

            // The template shipped beside the add-in, as the command hands it over.
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GAHU Report Template.xlsx");
            // A unique temporary name keeps concurrent or repeated runs from writing to one
            // report.
            string report = Path.Combine(Path.GetTempPath(), "gahu-report-" + Guid.NewGuid().ToString("N") + ".xlsx");
            // The dictionary maps export label keys to the text written into the sheet; the flow
            // row joins label and unit as "Flow (m3/h)".
            GAHUExport export = new GAHUExport(host.UIApp.ActiveUIDocument, data, new Dictionary<string, string> { [GAHUExportLabel.LabelAHUName] = "Name", [GAHUExportLabel.LabelConnectionFlow] = "Flow", [GAHUExportLabel.LabelConnectionFlowUnit] = "m3/h" });
            Assert.True(export.ExportExcel(template, report));
            // Queried without a header row, MiniExcel keys each row's cells by column letters A,
            // B, C.
            var rows = MiniExcelLibs.MiniExcel.Query(report).Cast<IDictionary<string, object>>().ToList();
            Assert.Equal("AHU 1", rows.Single(r => Equals(r["A"], "Name"))["B"]);
            Assert.Equal(1800.0, Convert.ToDouble(rows.Single(r => Equals(r["A"], "Flow (m3/h)"))["C"]));
        }

        [Fact]
        public void TheAHUPictureHasTheUnitAndItsUsedConnectionsOnTheirSides()
        {
            GenericAHUData data = new GenericAHUData { Length = 3000, Width = 1000, Height = 1500, IfExhaustAir = false };
            Qdraw.C3dGmodel model = new Qdraw.C3dGmodel();
            new GAHUDrawing(data).CreateAHUGmModel(model);
            // With exhaust air off the model has four boxes, the first being the unit itself from
            // the origin to length, width and height.
            Assert.Equal(4, model.Boxes.Count);
            Assert.Equal(new double[] { 3000, 1000, 1500 }, model.Boxes[0].max);
            // Supply air on the right: 100 mm out of the x = length face, centred at half width and height.
            Assert.Equal(new double[] { 3000, 300, 550 }, model.Boxes[2].min);
        }

        [Fact]
        public void SegmentAdjustmentAlignsBottomsAndSpacesEdgeToEdgeRoundedUp()
        {
            Host host = open();
            // The edge-to-edge gap is given as text in millimetres, and rounding is to 50 mm
            // steps.
            SegmentAdjustmentData data = new SegmentAdjustmentData { IsCheckedSpacing = true, EdgeToEdgeValue = "60", IsRoundChecked = true, RoundValue = 50 };
            // Run returns 1 here, and duct 100 is left in place as the reference for duct 101.
            Assert.Equal(1, new SegmentAdjustment(host.UIApp.ActiveUIDocument, data).Run(() => false));
            Line reference = (Line)((LocationCurve)host.Get<Duct>(100).Location).Curve, moved = (Line)((LocationCurve)host.Get<Duct>(101).Location).Curve;
            // Bottoms meet: 9 - 0.6562 / 2 = z - 0.3281 / 2.
            Assert.Equal(9 - 0.6562 / 2 + 0.3281 / 2, moved.GetEndPoint(0).Z, 6);
            // Edges 60 mm apart plus the half widths (200 + 150 mm), 410 mm, rounded up to 450 mm.
            Assert.Equal(450 / 304.8, moved.GetEndPoint(0).Y - reference.GetEndPoint(0).Y, 3);
        }

        [Fact]
        public void SegmentAdjustmentKeepsAModeOnAndCenterToCenterTurnsRoundingOff()
        {
            // The data starts with rounding on, so the final assertions show the view model
            // clearing it.
            SegmentAdjustmentVM vm = new SegmentAdjustmentVM(new SegmentAdjustmentData { IsRoundChecked = true });
            vm.IsAlignmentChecked = false;
            // Unchecking one of the two modes turns the other on, so they are never both off.
            Assert.True(vm.IsSpacingChecked);
            vm.IsSpacingChecked = false;
            Assert.True(vm.IsAlignmentChecked);
            vm.IsCenterToCenterChecked = true;
            Assert.True(vm.IsCenterToCenterChecked);
            // Choosing centre-to-centre disables rounding and also clears its check.
            Assert.False(vm.RoundEnabled);
            Assert.False(vm.IsRoundChecked);
        }
    }
}
