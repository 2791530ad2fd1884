/*
 * Tests for the export, batch and conversion commands, run against the host example model. A test
 * that needs a dataset makes its own uniquely named folder under CMrvProject.datasetsFolder and
 * points the model's PROJECT_DATASET at it, then deletes the folder in a finally block. Batch
 * tests append a BatchFile line naming a temporary configuration to the user's settings file and
 * put the file back afterwards. Command outputs are read from files written next to the document,
 * found through fileBeside. Command messages are read from the last shown TaskDialog text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Command.Batch;
using Welvidor.BelviLix.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    public class ProjectExportTests
    {
        /// <summary>
        /// The examples folder sits five directories above the test binary.
        /// </summary>
        private static readonly string Examples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost");

        /// <summary>The host example's model: rooms with lights, pipes and fittings, a diffuser, segments of each kind, a project location, phases.</summary>
        private static readonly string Model = File.ReadAllText(Path.Combine(Examples, "project-export-model.json"));

        /// <summary>A dataset of its own for a test, with the settings files given (name, lines).</summary>
        private static string dataset(params string[] files)
        {
            // A GUID in the name keeps each test's dataset apart from real ones and from other
            // tests.
            string name = "belvilix-test-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(CMrvProject.datasetsFolder, name));
            for (int i = 0; i < files.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(CMrvProject.datasetsFolder, name, files[i]), files[i + 1]);
            }
            return name;
        }

        /// <summary>
        /// The replacement only matches the exact text "PROJECT_DATASET": "Office"; the model
        /// otherwise keeps the Office dataset.
        /// </summary>
        private static Host host(string datasetName) => new Host(Model.Replace("\"PROJECT_DATASET\": \"Office\"", "\"PROJECT_DATASET\": \"" + datasetName + "\""));

        private static string beside(Host host, string extension) => CRevDocument.get(host.Doc).fileBeside(extension);

        [Fact]
        public void BillOfMaterialsSumsPipesByLengthAndCountsFittingsBySizeAndTheDatasetsColumns()
        {
            string name = dataset();
            try
            {
                Host h = host(name);
                Assert.Equal(Result.Succeeded, h.Run(new CExtBillOfMaterial(), out _));
                // Pipes are summed by length in metres per size and type, and fittings are counted
                // by size.
                Assert.Equal(new[] { "Category,Size,Type,Manufacturer,Quantity,Unit", "Pipe Fittings,20-15,Elbow 90,Cupro,1,pcs", "Pipe Fittings,20-20,Elbow 90,Cupro,1,pcs",
                    "Pipes,Ø15,Copper,,3.05,m", "Pipes,Ø20,Copper,,6.10,m" }, File.ReadAllLines(beside(h, ".bom.csv")));

                // The dataset's columns count once Modify Dataset has applied them; a line naming no property is left out.
                File.WriteAllText(Path.Combine(CMrvProject.datasetsFolder, name, "BOM.txt"), "Manufacturer\tMaker, Inc.\nNoSuchProperty\n");
                Assert.Equal(Result.Succeeded, h.Run(new CExtBillOfMaterial(), out _));
                // Before Modify Dataset runs, the new BOM.txt has no effect and the default header
                // is still written.
                Assert.StartsWith("Category,Size,Type,", File.ReadAllLines(beside(h, ".bom.csv"))[0]);
                Assert.Equal(Result.Succeeded, h.Run(new CExtModifyDataset(), out _));
                Assert.Equal(Result.Succeeded, h.Run(new CExtBillOfMaterial(), out _));
                // After Modify Dataset the configured column replaces Type and Manufacturer, and
                // its heading is quoted because it contains a comma.
                Assert.Equal(new[] { "Category,Size,\"Maker, Inc.\",Quantity,Unit", "Pipe Fittings,20-15,Cupro,1,pcs" }, File.ReadAllLines(beside(h, ".bom.csv")).Take(2));
            }
            finally
            {
                // Deletes recursively, so files written into the dataset by the commands go too.
                Directory.Delete(Path.Combine(CMrvProject.datasetsFolder, name), true);
            }
        }

        /// <summary>Runs the test with the user's Options naming a batch configuration of the lines; the settings file comes back as it was.</summary>
        private static void withBatch(string[] lines, Action<string> test)
        {
            string configuration = Path.Combine(Path.GetTempPath(), "belvilix-batch-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(configuration, lines);
            // The real user settings file is changed for the duration of the test; saved is null
            // when it did not exist.
            string settings = CMrvAppSettings.path;
            string saved = File.Exists(settings) ? File.ReadAllText(settings) : null;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(settings));
                // The BatchFile line is appended after any existing settings, with newlines on
                // both sides so it stands on its own line.
                File.WriteAllText(settings, (saved ?? "") + "\nBatchFile=" + configuration + "\n");
                test(configuration);
            }
            finally
            {
                // A settings file the test created is deleted rather than left empty.
                if (saved == null) File.Delete(settings); else File.WriteAllText(settings, saved);
                File.Delete(configuration);
            }
        }

        /// <summary>
        /// The batch manager needs the Command line in the configuration, while the dedicated
        /// bill-of-materials export needs none, so its extra line is empty.
        /// </summary>
        [Theory]
        [InlineData(typeof(CExtBatchManager), "Command=ExportBom")]
        [InlineData(typeof(CExtBillOfMaterialBatchExport), "")]
        public void ABatchWritesTheBillOfMaterialsOfEachOfItsModels(Type command, string commandLine)
        {
            Host h = new Host(Model);
            string other = Path.Combine(Path.GetTempPath(), "belvilix-test-" + Guid.NewGuid().ToString("N") + ".json");
            // Blanking "Office" leaves the copy with no dataset name, which makes its export end
            // Cancelled.
            File.WriteAllText(other, Model.Replace("\"Office\"", "\"\""));
            // The configuration lists the open document, the copy and a file that does not exist,
            // in that order.
            withBatch(new[] { "Document=" + h.Doc.PathName, "Document=" + other, "Document=missing.json", commandLine }, configuration =>
            {
                Assert.Equal(Result.Succeeded, h.Run((IExternalCommand)Activator.CreateInstance(command), out _));
                // The summary gives one line per document, in configuration order, as file name,
                // command and result, with a reason in parentheses.
                Assert.Contains(": " + h.Doc.Title + ".json: ExportBom Succeeded\n" + Path.GetFileName(other) + ": ExportBom Cancelled (The document names no dataset.)\nmissing.json: ", TaskDialog.Shown.Last());
                Assert.True(File.Exists(beside(h, ".bom.csv")));
                // The model the batch opened is closed again; the open one stays.
                Assert.Equal(new[] { h.Doc }, h.App.Documents.Cast<Document>());
                // The same result is logged as tab-separated fields in the BOM log file.
                Assert.EndsWith(Path.GetFileName(other) + "\tExportBom\tCancelled\tThe document names no dataset.", File.ReadAllLines(BatchUtils.DefaultLogFileLocation("BOM")).Last());
            });
            // Once withBatch has restored the settings there is no BatchFile line, so the command
            // cancels.
            Assert.Equal(Result.Cancelled, h.Run((IExternalCommand)Activator.CreateInstance(command), out _));
            Assert.Contains("There is no batch configuration", TaskDialog.Shown.Last());
        }

        [Fact]
        public void SetIfcTypeGivesTheTypesTheChosenIfcTypeWhichTheIfcBatchExportWrites()
        {
            Host h = new Host(Model);
            // The tool itself fails on building its window, so its view model is driven directly
            // below.
            Assert.Equal(Result.Failed, h.Run(new CExtSetIfcTypeTool(), out string message));
            Assert.Contains("PresentationFramework", message);

            CRevSetIfcTypeManageVM vm = CRevSetIfcTypeManageVM.instance;
            vm.init(new CRevIfcTypeProjectProductItemFactory(h.Doc).createItems(), CRevIfcTypeValueProvider.instance.ifcTypes());
            // Each row shows category, family and type, then the type's IFC type or nothing.
            Assert.Equal(new[] { "Air Terminals Acme DF-200 Diffuser: DF-200 IfcAirTerminalType", "Pipe Fittings Elbow: Elbow 90 ", "LightingFixtures Lumo Downlight: DL 12 W ",
                "LightingFixtures Lumo Downlight: DL 18 W " }, vm.Rows.Select(r => r.Text1 + " " + r.Text2 + " " + r.Text3));
            Assert.Contains("IfcLightFixtureType", vm.IfcTypeNames);
            vm.Rows[2].Text3 = "IfcLightFixtureType";
            using (Transaction t = new Transaction(h.Doc, "Set IFC Type"))
            {
                t.Start();
                // apply returns 1, the number of rows whose IFC type was changed.
                Assert.Equal(1, vm.apply(h.Doc));
                t.Commit();
            }
            // Element 60 receives the chosen class in IFC_EXPORT_ELEMENT_TYPE_AS.
            Assert.Equal("IfcLightFixtureType", h.Get<Element>(60).get_Parameter(BuiltInParameter.IFC_EXPORT_ELEMENT_TYPE_AS).AsString());
            // The FR dataset's product tree gives each type its own manufacturer.
            Host fr = new Host(Model.Replace("\"DL-12\"", "\"DL-12\", \"paramid_manufacturer\": \"Lumo\"").Replace("\"DL-18\"", "\"DL-18\", \"paramid_manufacturer\": \"Nordlux\""));
            Assert.Equal(new[] { "Lumo", "Nordlux" }, new CRevFRProjectProductItemFactory(fr.Doc, new List<int>()).createProductItem(fr.Get<Family>(50))
                .children.Cast<CRevFRProjectProductItem>().Select(c => c.manufacturer));

            // The batch export tells the batch reactor around each model it exports.
            List<string> triggered = new List<string>();
            // Default is static, so this handler stays subscribed after the test; it records each
            // event's id, its after flag and the document title.
            BatchReactor.Default.Triggered += (id, after, document) => triggered.Add(id + " " + after + " " + document.Title);
            withBatch(new[] { "Document=" + h.Doc.PathName }, configuration => Assert.Equal(Result.Succeeded, h.Run(new CExtIfcBatchExport(), out _)));
            string[] ifc = File.ReadAllLines(beside(h, ".ifc"));
            // The light fixture line ends with its type name and the tag '200'.
            Assert.Contains(ifc, line => line.StartsWith("#") && line.Contains("=IFCLIGHTFIXTURE(") && line.EndsWith(",'DL 12 W',$,$,'200',$);"));
            Assert.Contains(ifc, line => line.Contains("=IFCAIRTERMINAL(") && line.Contains("'210'"));
            Assert.Contains(ifc, line => line.Contains("=IFCBUILDINGELEMENTPROXY(") && line.Contains("'202'"));
            // The reactor is triggered once before the model is exported, with after False, and
            // once after, with after True.
            Assert.Equal(new[] { "461de2b6-7ecf-4dba-bfa0-960d86663a71 False " + h.Doc.Title, "461de2b6-7ecf-4dba-bfa0-960d86663a71 True " + h.Doc.Title }, triggered);
        }

        [Fact]
        public void TheRegistrysRequestExportsTheBatchToIfcOnceWhenRevitIdles()
        {
            Host h = new Host(Model);
            // Startup and ApplicationInitialized are both raised so the add-in's Idling work is in
            // place before the registry request is made.
            new BelviLixforRevit().OnStartup(h.UIControlled);
            h.App.RaiseApplicationInitialized();
            // The request value is read from the add-in's key under HKEY_CURRENT_USER, one per
            // Revit version.
            string key = "HKEY_CURRENT_USER\\Software\\Welvidor Oy\\BelviLix-RS\\" + CRevApplication.version();
            withBatch(new[] { "Document=" + h.Doc.PathName }, configuration =>
            {
                Registry.SetValue(key, "EnableIFCBatchExport", 1);
                h.UIApp.RaiseIdling();
                Assert.True(File.Exists(beside(h, ".ifc")));
                // The export resets the value to 0, so the request is served once.
                Assert.Equal(0, Registry.GetValue(key, "EnableIFCBatchExport", null));
                File.Delete(beside(h, ".ifc"));
                h.UIApp.RaiseIdling();
                // The next Idling finds no request and writes no file.
                Assert.False(File.Exists(beside(h, ".ifc")));
            });
        }

        [Fact]
        public void DialuxExportAndImportTakeTheRoomsLuminairesThereAndBack()
        {
            Host h = new Host(Model);
            Assert.Equal(Result.Succeeded, h.Run(new CExtDialuxExport(), out _));
            string[] stf = File.ReadAllLines(beside(h, ".stf"));
            // Room 101 is exported as R1 with its height in metres and a four-point outline.
            Assert.Equal(new[] { "[ROOM.R1]", "Name=101", "Height=2.743", "NrPoints=4" }, stf.SkipWhile(l => l != "[ROOM.R1]").Take(4));
            // Both lights of room 101 are of one type; the demolished light is in no room.
            Assert.Equal(new[] { "NrLums=2", "Lum1=LUM.L1", "NrLums=1", "Lum1=LUM.L2" }, stf.Where(l => l.StartsWith("NrLums") || l.StartsWith("Lum1=")));
            // Each luminaire type follows the rooms as its own LUM section.
            Assert.Equal(new[] { "[LUM.L1]", "Name=DL 12 W", "Manufacturer=Lumo", "[LUM.L2]", "Name=DL 18 W", "Manufacturer=Lumo" }, stf.SkipWhile(l => l != "[LUM.L1]"));

            // The luminaires come back where they were, on the plan's level, each type a family of its name; again, as a type of its own.
            for (int run = 0; run < 2; run++)
            {
                // New elements are found as those with ids above the highest id before the import.
                long before = new FilteredElementCollector(h.Doc).Max(e => e.Id.Value);
                Assert.Equal(Result.Succeeded, h.Run(new CExtDialuxImport(), out _));
                List<FamilyInstance> placed = new FilteredElementCollector(h.Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.Id.Value > before).ToList();
                // The second import finds the families already loaded and adds types suffixed
                // "_0001".
                Assert.Equal(new[] { "DL 12 W: DL 12 W", "DL 12 W: DL 12 W", "DL 18 W: DL 18 W" }.Select(n => run == 0 ? n : n + "_0001"),
                    placed.Select(f => f.Symbol.FamilyName + ": " + f.Symbol.Name));
                // The file holds millimetres and tenths of a degree.
                Assert.Equal(new[] { 200L, 201L, 202L }.Select(id => ((LocationPoint)h.Get<Element>(id).Location).Point), placed.Select(f => ((LocationPoint)f.Location).Point),
                    new XyzComparer(0.01));
                // The third light comes back rotated by a quarter turn.
                Assert.Equal(Math.PI / 2, ((LocationPoint)placed[2].Location).Rotation, 2);
            }
        }

        /// <summary>
        /// Compares points by distance within a tolerance. GetHashCode returns 0 for every point,
        /// so points that are equal within the tolerance never disagree in hashing.
        /// </summary>
        private class XyzComparer : IEqualityComparer<XYZ>
        {
            private readonly double m_tolerance;
            public XyzComparer(double tolerance) { m_tolerance = tolerance; }
            public bool Equals(XYZ a, XYZ b) => a.DistanceTo(b) < m_tolerance;
            public int GetHashCode(XYZ p) => 0;
        }

        [Fact]
        public void McsConverterMakesTheSegmentsItHasTypesForSizedAndInsulated()
        {
            Host h = new Host(Model);
            // The file is written with Mineral Wool renamed Foam and with a flex duct segment
            // appended that has empty start and end points.
            File.WriteAllText(beside(h, ".mcs"), File.ReadAllText(Path.Combine(Examples, "project-export-model.mcs")).Replace("Mineral Wool", "Foam")
                .Replace("</Segments>", "<RevitMEPSegment><RevitCateGroup>RCG_MechanicalFlexDuct</RevitCateGroup><StartPoint /><EndPoint /></RevitMEPSegment></Segments>"));
            long before = new FilteredElementCollector(h.Doc).Max(e => e.Id.Value);
            Assert.Equal(Result.Succeeded, h.Run(new Welvidor.BelviLix.CExtMcsConverter(), out _));
            // Only four of the five segments are converted.
            Assert.Contains(": 4 of 5 segments converted", TaskDialog.Shown.Last());
            List<Element> made = new FilteredElementCollector(h.Doc).Where(e => e.Id.Value > before).ToList();
            // Sizes are in feet: a trays width and height, a conduit's or curve's diameter, an
            // insulation's thickness, or the elements name otherwise.
            Assert.Equal(new[] { "Duct 0.82", "Pipe 0.082", "PipeInsulationType Foam", "PipeInsulation 0.066", "CableTray 1.312x0.328", "Conduit 0.082" }, made.Select(e =>
                e.GetType().Name + " " + (e is CableTray tray ? tray.Width + "x" + tray.Height : e is Conduit ? e.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble().ToString()
                    : e is MEPCurve curve ? curve.Diameter.ToString() : e is PipeInsulation ? e.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS).AsDouble().ToString() : e.Name)));
            // The pipe insulation uses the newly made Foam insulation type.
            Assert.Equal("Foam", h.Doc.GetElement(made[3].GetTypeId()).Name);
            // Every converted curve is placed on level 10.
            Assert.All(made.OfType<MEPCurve>(), curve => Assert.Equal(10L, curve.LevelId.Value));
        }

        [Fact]
        public void McsConverterSizesTheConduitAndTrayOfATypeNoSegmentHasYet()
        {
            Host h = new Host(Model);
            using (Transaction t = new Transaction(h.Doc, "Delete"))
            {
                t.Start();
                // With elements 130 and 131 gone, the converter must still size the tray and
                // conduit.
                h.Doc.Delete(new List<ElementId> { new ElementId(130), new ElementId(131) });
                t.Commit();
            }
            File.WriteAllText(beside(h, ".mcs"), File.ReadAllText(Path.Combine(Examples, "project-export-model.mcs")));
            Assert.Equal(Result.Succeeded, h.Run(new Welvidor.BelviLix.CExtMcsConverter(), out _));
            CableTray tray = new FilteredElementCollector(h.Doc).OfClass(typeof(CableTray)).Cast<CableTray>().Single();
            // The sizes match those from the previous test.
            Assert.Equal(new[] { 1.312, 0.328 }, new[] { tray.Width, tray.Height });
            Assert.Equal(0.082, new FilteredElementCollector(h.Doc).OfClass(typeof(Conduit)).Single().get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble());
        }

        /// <summary>The legend's rows, top down, its cells left to right.</summary>
        private static string[] legend(Host h)
        {
            ViewDrafting view = new FilteredElementCollector(h.Doc).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().Single(v => v.Name == "Legend - Level 1");
            // Notes are grouped into rows by Y rounded to 3 decimals; rows run top down and cells
            // left to right, joined by "|".
            return new FilteredElementCollector(h.Doc).OfClass(typeof(TextNote)).Cast<TextNote>().Where(n => n.OwnerViewId == view.Id).GroupBy(n => Math.Round(n.Coord.Y, 3))
                .OrderByDescending(row => row.Key).Select(row => string.Join("|", row.OrderBy(n => n.Coord.X).Select(n => n.Text))).ToArray();
        }

        [Fact]
        public void LegendToolDrawsARowAFamilyInTheViewsPhaseOrderedByTheDatasetsFirstColumn()
        {
            string name = dataset();
            try
            {
                Host h = host(name);
                Assert.Equal(Result.Succeeded, h.Run(new CExtLegendTool(), out _));
                // The two downlight types are one row; the light demolished in the view's phase is left out.
                Assert.Equal(new[] { "Type|Part Type|Manufacturer|Count", "DF-200|Normal|Acme|1", "DL 12 W|Normal|Lumo|3", "Elbow 90|Elbow|Cupro|2" }, legend(h));

                // A single Model column replaces the default columns once Modify Dataset has
                // applied it.
                File.WriteAllText(Path.Combine(CMrvProject.datasetsFolder, name, "Legend.txt"), "Model\n");
                Assert.Equal(Result.Succeeded, h.Run(new CExtModifyDataset(), out _));
                Assert.Equal(Result.Succeeded, h.Run(new CExtLegendTool(), out _));
                string[] rows = legend(h);
                // Row 3 is the downlight row, now listed by model.
                Assert.Equal(new[] { "Model|Count", "DL-12|3" }, new[] { rows[0], rows[3] });
                // The number of rows stays the same with the new column.
                Assert.Equal(4, rows.Length);
            }
            finally
            {
                Directory.Delete(Path.Combine(CMrvProject.datasetsFolder, name), true);
            }
        }

        [Fact]
        public void LegendToolFindsNothingInAnEmptyDraftingView()
        {
            // The active view becomes a new empty drafting view 21, inserted into the model before
            // the element with id 30.
            Host h = new Host(Model.Replace("\"activeView\": 20,", "\"activeView\": 21,")
                .Replace("{ \"id\": 30,", "{ \"id\": 21, \"class\": \"ViewDrafting\", \"name\": \"Notes\", \"type\": 17, \"props\": { \"viewType\": \"DraftingView\" } },\n    { \"id\": 30,"));
            Assert.Equal(Result.Cancelled, h.Run(new CExtLegendTool(), out _));
            Assert.Contains("The view shows nothing for a legend.", TaskDialog.Shown.Last());
        }
    }
}
