/*
 * Checks the clash and clearance commands on one small storey. Clash tests read the ClashResult
 * list that RevitClashManager keeps for each document. Clearance tests read the shapes drawn in
 * plan view 20 and the text notes written. Model builds the storey and appends any extra element
 * JSON passed in. Some tests change the document's ConfigureData, keyed by the document's hash
 * code, and re-run the check with UpdateDatabaseWithoutSetting before reading results. The last
 * test edits clearance settings through ClearanceSettingsVM and runs the region analysis again.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalreRen;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class ClashTests
    {
        /// <summary>
        /// A storey from 0 to 9 ft (the slab above), a duct 8 to 9 ft crossed by a pipe 8.25 to 8.75 ft
        /// and by a beam 8.8 to 9 ft, a pipe 0.5 ft beside the beam, and a room 0 to 20 ft; the plan's view range reaches the slab; then the elements given.
        /// </summary>
        private static Host Model(string elements = "")
        {
            // Duct 100, 2 ft wide and 1 ft high around z 8.5, fills y 4 to 6 and z 8 to 9. Pipe
            // 101 crosses it at x 20, and beam 102 crosses it at x 25 to 26. Pipe 103 starts at x
            // 26.5, 0.5 ft past the beam. Floor 51's underside at 9 ft meets the duct's top.
            return new Host(@"{ ""activeView"": 20, ""elements"": [
  { ""id"": 1, ""class"": ""ProjectInfo"" },
  { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
  { ""id"": 11, ""class"": ""Level"", ""name"": ""Level 2"", ""props"": { ""elevation"": 10.0 } },
  { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"", ""viewRange"": [0.0, 9.0] } },
  { ""id"": 30, ""class"": ""TextNoteType"", ""name"": ""Text"" },
  { ""id"": 50, ""class"": ""Floor"", ""level"": 10, ""props"": { ""bbox"": [[0.0, 0.0, -1.0], [40.0, 20.0, 0.0]] } },
  { ""id"": 51, ""class"": ""Floor"", ""level"": 11, ""props"": { ""bbox"": [[0.0, 0.0, 9.0], [40.0, 20.0, 10.0]] } },
  { ""id"": 100, ""class"": ""Duct"", ""name"": ""Duct"", ""level"": 10, ""curve"": [[2.0, 5.0, 8.5], [38.0, 5.0, 8.5]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 2.0, ""RBS_CURVE_HEIGHT_PARAM"": 1.0 } },
  { ""id"": 101, ""class"": ""Pipe"", ""name"": ""Pipe"", ""level"": 10, ""curve"": [[20.0, 1.0, 8.5], [20.0, 18.0, 8.5]], ""parameters"": { ""RBS_PIPE_DIAMETER_PARAM"": 0.5 } },
  { ""id"": 102, ""class"": ""FamilyInstance"", ""name"": ""Beam"", ""category"": ""OST_StructuralFraming"", ""point"": [25.5, 10.0, 8.9], ""props"": { ""bbox"": [[25.0, 0.0, 8.8], [26.0, 20.0, 9.0]] } },
  { ""id"": 103, ""class"": ""Pipe"", ""name"": ""Pipe"", ""level"": 10, ""curve"": [[26.5, 12.0, 8.5], [35.0, 12.0, 8.5]], ""parameters"": { ""RBS_PIPE_DIAMETER_PARAM"": 0.5 } },
  { ""id"": 300, ""class"": ""Room"", ""category"": ""OST_Rooms"", ""level"": 10, ""point"": [10.0, 10.0, 0.0], ""parameters"": { ""ROOM_NAME"": ""Office"", ""ROOM_NUMBER"": ""101"" },
    ""props"": { ""area"": 400.0, ""bbox"": [[0.0, 0.0, 0.0], [20.0, 20.0, 9.0]] } }" + elements + @"
] }");
        }

        /// <summary>
        /// GetClashManager is reached statically, so each test's results are looked up by its own
        /// document.
        /// </summary>
        private static List<ClashResult> clashes(Host host) => RevitClashManager.GetClashManager().GetClashDatabase(host.Doc).m_clashes;

        [Fact]
        public void ClashToolFindsHardClashesAndSelectsTheirElements()
        {
            Host host = Model();
            Assert.Equal(Result.Succeeded, host.Run(new CExtClashTool(), out _));
            List<ClashResult> found = clashes(host);
            // The two clashes are pipe 101 and beam 102 in the duct; the duct touching the slab at
            // 9 ft adds none.
            Assert.Equal(2, found.Count);
            Assert.All(found, c => Assert.True(c.m_isHard));
            // The pipe lies wholly within the duct's 8 to 9 ft, so its depth is its 0.5 ft
            // diameter. Either side of the pair may hold 101.
            Assert.Equal(0.5, found.Single(c => c.m_target.m_elementId == 101 || c.m_source.m_elementId == 101).m_depth, 3);
            // The beam overlaps the duct from 8.8 to 9 ft, a depth of 0.2 ft.
            Assert.Equal(0.2, found.Single(c => c.m_target.m_elementId == 102).m_depth, 3);
            // The selection becomes the elements in the clashes, compared sorted by id.
            Assert.Equal(new long[] { 100, 101, 102 }, new UIDocument(host.Doc).Selection.GetElementIds().Select(i => i.Value).OrderBy(v => v));
        }

        [Fact]
        public void ClashReportChecksAnUncheckedModel()
        {
            Host host = Model();
            // No check has run on this new document, so the report must run one itself.
            Assert.False(RevitClashManager.GetClashManager().IsInitialized(host.Doc));
            Assert.Equal(Result.Succeeded, host.Run(new CExtClashReport(), out _));
            Assert.Equal(2, clashes(host).Count);
        }

        [Fact]
        public void ToleranceDropsShallowClashesAndSoftDistanceAddsNearOnes()
        {
            Host host = Model();
            ConfigureData config = RevitClashManager.GetClashManager().GetClashSettingData().GetConfigureData(host.Doc.GetHashCode());
            // A 0.3 ft tolerance falls between the beam's 0.2 ft and the pipe's 0.5 ft, so only
            // the pipe stays hard.
            config.m_hardClashTolerance = 0.3;
            config.m_softClashToleranceOfPiping = 1.0;
            RevitClashManager.GetClashManager().UpdateDatabaseWithoutSetting(host.Doc, false);
            List<ClashResult> found = clashes(host);
            // Maps each hard clash to its element other than duct 100, on whichever side the duct
            // is.
            Assert.Equal(new long[] { 101 }, found.Where(c => c.m_isHard).Select(c => c.m_source.m_elementId == 100 ? c.m_target.m_elementId : c.m_source.m_elementId));
            // The pipes come within 1 ft of the slab, pipe 103 of the beam.
            Assert.Equal(new[] { "101-51", "103-102", "103-51" }, found.Where(c => !c.m_isHard).Select(c => c.m_source.m_elementId + "-" + c.m_target.m_elementId).OrderBy(v => v));
        }

        [Fact]
        public void AnOverlapWithinTheToleranceClashesSoftWithASoftDistance()
        {
            Host host = Model();
            ConfigureData config = RevitClashManager.GetClashManager().GetClashSettingData().GetConfigureData(host.Doc.GetHashCode());
            // 0.6 ft exceeds the pipe's 0.5 ft depth. With the 1 ft piping distance, the overlap
            // remains as a soft clash.
            config.m_hardClashTolerance = 0.6;
            config.m_softClashToleranceOfPiping = 1.0;
            RevitClashManager.GetClashManager().UpdateDatabaseWithoutSetting(host.Doc, false);
            // Pipe 101 goes 0.5 ft into the duct.
            Assert.False(clashes(host).Single(c => c.m_source.m_elementId == 100 && c.m_target.m_elementId == 101 || c.m_source.m_elementId == 101 && c.m_target.m_elementId == 100).m_isHard);
        }

        [Fact]
        public void GridClearanceColoursCellsByTheirLowestObstacle()
        {
            Host host = Model();
            Assert.Equal(Result.Succeeded, host.Run(new CExtClearanceAnalysisForGrids(), out _));
            RevitDirectContext3DRenderingServer server = RevitClashManager.GetClashManager().GetDrawingServer(host.Get<View>(20));
            // Under the duct 8 ft (2.44 m) is clear, yellow; beside it the slab's 9 ft, green.
            Assert.Equal(255u, colourAt(server, 10, 5).GetGreen());
            Assert.Equal(255u, colourAt(server, 10, 5).GetRed());
            // At y 15 the cell is clear of the duct's y 4 to 6 and of pipe 101's x 20, so only the
            // slab bounds it and red is zero.
            Assert.Equal(0u, colourAt(server, 10, 15).GetRed());
            Assert.Equal(4, new FilteredElementCollector(host.Doc).OfClass(typeof(TextNote)).Count(n => n.OwnerViewId.Value == 20));
        }

        [Fact]
        public void GridClearanceTakesNoWallForAnObstacle()
        {
            // Wall 40 is 0.5 ft thick along y 10 and reaches from the floor to the 9 ft slab.
            Host host = Model(@", { ""id"": 40, ""class"": ""Wall"", ""level"": 10, ""curve"": [[0, 10, 0], [40, 10, 0]], ""props"": { ""bbox"": [[0, 9.75, 0], [40, 10.25, 9]] } }");
            Assert.Equal(Result.Succeeded, host.Run(new CExtClearanceAnalysisForGrids(), out _));
            // Along the wall the slab's 9 ft is clear, green.
            Assert.Equal(0u, colourAt(RevitClashManager.GetClashManager().GetDrawingServer(host.Get<View>(20)), 10, 10).GetRed());
        }

        /// <summary>
        /// Returns the single colour whose drawn shapes have a bounding box containing x, y in
        /// plan. Minimum edges are inclusive and maximum edges exclusive, so a point on a shared
        /// edge falls in one cell. Single fails when no colour, or more than one, covers the point.
        /// </summary>
        private static ColorWithTransparency colourAt(RevitDirectContext3DRenderingServer server, double x, double y)
            => server.Drawn.Single(d => d.Value.Any(s => { BoundingBoxXYZ b = s.GetBoundingBox(); return b.Min.X <= x && x < b.Max.X && b.Min.Y <= y && y < b.Max.Y; })).Key;

        [Fact]
        public void RegionClearanceWritesHeightsAndSettingsIgnoreTheGapUnderTheSlab()
        {
            Host host = Model();
            Assert.Equal(Result.Succeeded, host.Run(new CExtClearanceAnalysisForRegions(), out _));
            // The lowest obstacle is the duct's bottom at 8 ft, which is 2.4384 m, rounded to
            // 2.44.
            Assert.Equal("2.44 m (255, 255, 0)", new FilteredElementCollector(host.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Single().Text);

            // OK in the settings window: nothing within 1.5 ft of the slab counts, and 2.5 m is yellow.
            ClearanceSettingsVM vm = new ClearanceSettingsVM(RevitClashManager.GetClashManager().GetClearanceSettingData().GetConfigureData(host.Doc.GetHashCode()));
            // IgnoreHeight is in millimetres: 457.2 mm is 1.5 ft, so everything above 7.5 ft under
            // the 9 ft slab is skipped, including the duct, pipes and beam.
            vm.IgnoreHeight = 1.5 * 304.8;
            // Bands 1 and 2 are edited together so they still meet at 2800 mm.
            vm.Bands[1].High = 2800;
            vm.Bands[2].Low = 2800;
            // The second run picks up the edited values only after apply.
            Assert.True(vm.isValid());
            vm.apply();
            Assert.Equal(Result.Succeeded, host.Run(new CExtClearanceAnalysisForRegions(), out _));
            // With those skipped, the slab's 9 ft (2.7432 m) is the clearance, and 2743 mm falls
            // below the 2800 mm limit of the yellow band.
            Assert.Equal("2.74 m (255, 255, 0)", new FilteredElementCollector(host.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Single().Text);
        }
    }
}
