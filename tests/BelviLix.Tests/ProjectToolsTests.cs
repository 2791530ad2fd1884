/*
 * Checks the project-wide tools: datasets, update checks, error lists, part numbering, device
 * groups, user symbols, clean-up, the virtual DB export, parameter synching and product
 * properties. Every test loads the same example model JSON. The model helper alters one fragment
 * of that JSON by text replacement to set up a variant. Dialog text is read from TaskDialog.Shown,
 * usually at the count noted before the run, so a test reads only what its own command showed.
 * Folders and files a test creates on disk are removed in a finally block, whether the assertions
 * pass or not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Developer;
using Welvidor.BelviLix.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    public class ProjectToolsTests
    {
        /// <summary>
        /// Five parent steps from the test's base directory reach the folder that holds the host
        /// examples.
        /// </summary>
        private static readonly string Examples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost");

        /// <summary>The host example's model: ducts, pipes and terminals, product families, lights, symbols, revisions and a link.</summary>
        private static readonly string Model = File.ReadAllText(Path.Combine(Examples, "project-tools-model.json"));

        /// <summary>
        /// Replaces every occurrence of from, so the fragment given must be specific enough to hit
        /// only the intended value.
        /// </summary>
        private static string model(string from, string to) => Model.Replace(from, to);

        /// <summary>
        /// The ids are sorted, so comparisons do not depend on the order in which a command
        /// selected elements.
        /// </summary>
        private static long[] selection(Host host) => new UIDocument(host.Doc).Selection.GetElementIds().Select(id => id.Value).OrderBy(v => v).ToArray();

        /// <summary>
        /// Reads the Mark parameter as a string. An unnumbered element gives the empty string, as
        /// the numbering test expects.
        /// </summary>
        private static string mark(Host host, long id) => host.Get<Element>(id).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();

        [Theory]
        [InlineData(typeof(CExtManageDataset))]
        [InlineData(typeof(CExtManageDeviceGroups))]
        [InlineData(typeof(CExtManageSymbolGroups))]
        [InlineData(typeof(CExtManageUserSymbol))]
        [InlineData(typeof(CExtProjectCleanUp))]
        public void AWindowCommandGetsToItsWindow(Type command)
        {
            // OnStartup is called with the host's UI before any command runs.
            Host host = new Host(Model);
            new BelviLixforRevit().OnStartup(host.UIControlled);
            // The "N" format gives 32 hex digits with no hyphens, so each run uses its own folder
            // under the datasets folder.
            string dataset = Path.Combine(CMrvProject.datasetsFolder, "belvilix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataset);
            try
            {
                // WPF does not run under Mono: the window is as far as the command gets here.
                Assert.Equal(Result.Failed, host.Run((IExternalCommand)Activator.CreateInstance(command), out string message));
                Assert.Contains("PresentationFramework", message);
            }
            finally
            {
                Directory.Delete(dataset, true);
            }
        }

        [Fact]
        public unsafe void TheChosenDatasetIsTheProjectsAndItsCommandsMayRun()
        {
            string name = "belvilix-test-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(CMrvProject.datasetsFolder, name));
            try
            {
                // An empty PROJECT_DATASET means no dataset is chosen. datasetProject is then
                // null, and CheckForUpdates is cancelled.
                Host host = new Host(model("\"PROJECT_DATASET\": \"Office\"", "\"PROJECT_DATASET\": \"\""));
                CRevDocument rdoc = CRevDocument.get(host.Doc);
                Assert.True(rdoc.datasetProject() == null);
                Assert.Equal(Result.Cancelled, host.Run(new CExtCheckForUpdates(), out _));

                CRevManageDatasetVM vm = new CRevManageDatasetVM(host.Doc);
                // The dataset is picked by folder name from the list the view model builds from
                // the datasets folder.
                vm.SelectedDataset = vm.Datasets.Single(d => d.Text1 == name);
                Assert.True(vm.apply());

                // After apply, the project's dataset has that name and that folder, and a new view
                // model opens with it selected. CheckForUpdates can then succeed.
                Assert.Equal(name, CMrvProject.name(rdoc.datasetProject()));
                Assert.Equal(Path.Combine(CMrvProject.datasetsFolder, name), CMrvProject.folder(rdoc.datasetProject()));
                Assert.Equal(name, new CRevManageDatasetVM(host.Doc).SelectedDataset.Text1);
                Assert.Equal(Result.Succeeded, host.Run(new CExtCheckForUpdates(), out _));

                // A project without BelviLix's parameters keeps no dataset.
                Host bare = new Host(Host.Project);
                // The bare project has none of BelviLix's parameters. Even with a valid dataset
                // item taken from the other view model, apply returns false.
                CRevManageDatasetVM bareVm = new CRevManageDatasetVM(bare.Doc) { SelectedDataset = vm.SelectedDataset };
                Assert.False(bareVm.apply());
            }
            finally
            {
                Directory.Delete(Path.Combine(CMrvProject.datasetsFolder, name), true);
            }
        }

        [Fact]
        public void CheckForUpdatesTellsWhenTheProjectWasSavedWithANewerBelviLix()
        {
            // The dialog count is noted first, so Shown[shown] is the first dialog from this run.
            int shown = TaskDialog.Shown.Count;
            Assert.Equal(Result.Succeeded, new Host(Model).Run(new CExtCheckForUpdates(), out _));
            Assert.Contains("saved with BelviLix 25, which is newer than this BelviLix 24: update BelviLix.", TaskDialog.Shown[shown]);

            // Replacing "25" with "24" makes the stored version equal to the running one, and the
            // dialog then reports up to date.
            Assert.Equal(Result.Succeeded, new Host(model("\"25\"", "\"24\"")).Run(new CExtCheckForUpdates(), out _));
            Assert.Contains("BelviLix 24 is up to date for this project.", TaskDialog.Shown.Last());
        }

        [Fact]
        public void ErrorsAndWarningsListAndSelectTheFaultsOfTheirOwnDiscipline()
        {
            Host host = new Host(Model);
            int shown = TaskDialog.Shown.Count;

            Assert.Equal(Result.Succeeded, host.Run(new CExtErrorsAndWarningsVentilation(), out _));
            // The ventilation check reports only duct faults, with one error and two warnings, and
            // selects the elements named: duct 102 and terminal 221.
            Assert.Contains("1 errors and 2 warnings in the ductwork:\nError: open end at Duct (102)\nWarning: Duct (102) is in no system\nWarning: the terminal DF-200 (221) has no flow", TaskDialog.Shown[shown]);
            Assert.Equal(new long[] { 102, 221 }, selection(host));

            // The piping run replaces the selection with the pipe it reports, 110.
            Assert.Equal(Result.Succeeded, host.Run(new CExtErrorsAndWarningsPiping(), out _));
            Assert.Contains("1 errors and 0 warnings in the pipework:\nError: open end at Pipe (110)", TaskDialog.Shown.Last());
            Assert.Equal(new long[] { 110 }, selection(host));
        }

        [Fact]
        public void PartNumberingNumbersThePartsAlongTheirNetworks()
        {
            Host host = new Host(Model);
            // Duct numbering leaves the marks of pipes 110 and 111 empty. They are numbered only
            // by the pipe command.
            Assert.Equal(Result.Succeeded, host.Run(new CExtPartNumbering(), out _));
            // From the lowest id through the connectors: duct, damper, duct; then the next network.
            Assert.Equal(new[] { "1", "2", "3", "4" }, new long[] { 100, 210, 101, 102 }.Select(id => mark(host, id)));
            Assert.Equal(new[] { "", "" }, new long[] { 110, 111 }.Select(id => mark(host, id)));

            Assert.Equal(Result.Succeeded, host.Run(new CExtPipePartNumbering(), out _));
            Assert.Equal(new[] { "1", "2" }, new long[] { 110, 111 }.Select(id => mark(host, id)));

            // With a selection, only the selected networks are numbered.
            Host selected = new Host(Model.Replace("\"activeView\": 20,", "\"activeView\": 20, \"selection\": [221],"));
            Assert.Equal(Result.Succeeded, selected.Run(new CExtPartNumbering(), out _));
            // Only 221's network is numbered, so 100 keeps an empty mark and 102 becomes "1".
            Assert.Equal(new[] { "", "1" }, new long[] { 100, 102 }.Select(id => mark(selected, id)));
        }

        [Fact]
        public void DeviceGroupsAreMadeUpdatedListedAndUngrouped()
        {
            Host host = new Host(Model);
            // The command groups devices 240 and 241 and selects the new group.
            Assert.Equal(Result.Succeeded, host.Run(new CExtCreateAndUpdateDeviceGroups(), out _));
            Group group = new FilteredElementCollector(host.Doc).OfClass(typeof(Group)).Cast<Group>().Single();
            Assert.Equal(new long[] { group.Id.Value }, selection(host));
            Assert.Equal(new long[] { 240, 241 }, group.GetMemberIds().Select(id => id.Value));

            // A grouped device given again updates its group, which keeps its name.
            using (Transaction t = new Transaction(host.Doc, "Rename"))
            {
                t.Start();
                // Renaming the group type lets the test check that an update keeps the name.
                host.Doc.GetElement(group.GetTypeId()).Name = "Lights";
                t.Commit();
            }
            // Giving the already grouped 241 together with 230 replaces the group. The old object
            // becomes invalid, and the new group keeps the name Lights and holds 230, 240 and 241.
            Group updated = CRevDeviceGroups.createOrUpdate(host.Doc, new List<ElementId> { new ElementId(241), new ElementId(230) });
            Assert.False(group.IsValidObject);
            // The name is put before the sorted member ids, so one comparison checks both.
            Assert.Equal(new object[] { "Lights", 230L, 240L, 241L }, new object[] { updated.Name }.Concat(updated.GetMemberIds().Select(id => (object)id.Value).OrderBy(v => v)));
            // Symbols 250 and 251 form a second group. Duct 100 gives null because no group is
            // made.
            Group symbols = CRevDeviceGroups.createOrUpdate(host.Doc, new List<ElementId> { new ElementId(250), new ElementId(251) });
            Assert.Null(CRevDeviceGroups.createOrUpdate(host.Doc, new List<ElementId> { new ElementId(100) }));

            CRevDeviceGroupsVM vm = new CRevDeviceGroupsVM(new UIDocument(host.Doc), true);
            // With true, the view model lists only the detail group of symbols in the Schematic
            // view. With false, it lists the model group Lights.
            Assert.Equal(new[] { "Detail Group 1 2 members in Schematic" }, vm.Groups.Select(g => g.Text1 + " " + g.Text2));
            vm.Groups[0].IsSelected = true;
            vm.SelectCommand.Execute(null);
            Assert.Equal(new long[] { 250, 251 }, selection(host));
            // Ungrouping removes the selected group from the list and from the document.
            vm.UngroupCommand.Execute(null);
            Assert.Empty(vm.Groups);
            Assert.False(symbols.IsValidObject);
            Assert.Equal(new[] { "Lights" }, new CRevDeviceGroupsVM(new UIDocument(host.Doc), false).Groups.Select(g => g.Text1));
        }

        [Fact]
        public void UserSymbolsAreAddedToTheDatasetAndRemoved()
        {
            // With PROJECT_DATASET emptied, the command ends with a dialog saying the project has
            // no dataset.
            Host host = new Host(model("\"PROJECT_DATASET\": \"Office\"", "\"PROJECT_DATASET\": \"\""));
            new BelviLixforRevit().OnStartup(host.UIControlled);
            Assert.Equal(Result.Succeeded, host.Run(new CExtManageUserSymbol(), out _));
            Assert.Contains("The project has no dataset.", TaskDialog.Shown.Last());

            string folder = Path.Combine(Path.GetTempPath(), "belvilix-symbols-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "Valve.rfa"), "{}");
                // The view model is given the UserSymbols folder and a source folder. Adding a
                // browsed file copies it into UserSymbols, and removing it deletes the copy.
                CRevUserSymbolVM vm = new CRevUserSymbolVM(Path.Combine(folder, "UserSymbols"), folder);
                Assert.Empty(vm.Symbols);
                vm.SymbolBrowser.TextField = Path.Combine(folder, "Valve.rfa");
                vm.AddCommand.Execute(null);
                Assert.Equal(new[] { "Valve" }, vm.Symbols.Select(s => s.Text1));
                Assert.True(File.Exists(Path.Combine(folder, "UserSymbols", "Valve.rfa")));
                vm.Symbols[0].IsSelected = true;
                vm.RemoveCommand.Execute(null);
                Assert.Empty(vm.Symbols);
                Assert.False(File.Exists(Path.Combine(folder, "UserSymbols", "Valve.rfa")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ProjectCleanUpGeneralizesTheProductFamiliesAndKeepsOneNewRevision()
        {
            Host host = new Host(Model);
            // Choosing revision deletion and all removal and renaming options generalizes the five
            // product families. The project is left with one new revision.
            CRevProjectCleanUpVM vm = new CRevProjectCleanUpVM { DeleteRevisions = true };
            vm.Settings.removeManufacturerData = vm.Settings.removeAllURLLinks = vm.Settings.removeAllZallanexElectricData = true;
            vm.Settings.renameFamilyNames = vm.Settings.renameTypeNames = true;

            Assert.Equal("5 product families generalized. The project keeps one new revision.", vm.apply(host.Doc));
            // Renamed families and types take category-based names with a number, such as "Air
            // Terminals 1" and "Type 1". Element 55 keeps its name.
            Assert.Equal(new[] { "Air Terminals 1", "MechanicalEquipment 1", "LightingFixtures 1", "Type 1" },
                new long[] { 50, 51, 52, 60 }.Select(id => host.Get<Element>(id).Name));
            Assert.Equal("Light Symbol", host.Get<Element>(55).Name);
            FamilySymbol diffuser = host.Get<FamilySymbol>(60), light = host.Get<FamilySymbol>(62);
            // On the diffuser, the manufacturer and the product URLs of both type and instance 220
            // are cleared, but ManufacturerParamId keeps "Acme".
            Assert.Equal(new[] { "", "", "", "Acme" }, new[] { diffuser.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER).AsString(),
                diffuser.LookupParameter("ProductURLParamId").AsString(), host.Get<Element>(220).LookupParameter("ProductURLParamId").AsString(),
                diffuser.LookupParameter("ManufacturerParamId").AsString() });
            // Electrical products lose their product data and manufacturer with the electrical data.
            Assert.Equal(new[] { "", "", "" }, new[] { light.LookupParameter("ProductURLMeasurementParamId").AsString(),
                light.LookupParameter("ManufacturerParamId").AsString(), host.Get<Element>(240).LookupParameter("ManufacturerParamId").AsString() });
            IList<ElementId> revisions = Revision.GetAllRevisionIds(host.Doc);
            // An id above 251 marks the one revision left as a newly created one.
            Assert.True(revisions.Count == 1 && revisions[0].Value > 251);

            // Nothing chosen: the families are gone through and keep their data.
            Host untouched = new Host(Model);
            // A default view model still goes through the five families but leaves their names,
            // manufacturer and both revisions as they were. Its message has no revision sentence.
            Assert.Equal("5 product families generalized.", new CRevProjectCleanUpVM().apply(untouched.Doc));
            Assert.Equal(new[] { "Acme DF-200 Diffuser", "Acme" }, new[] { untouched.Get<Element>(50).Name,
                untouched.Get<Element>(60).get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER).AsString() });
            Assert.Equal(2, Revision.GetAllRevisionIds(untouched.Doc).Count);
        }

        [Fact]
        public void SaveVirtualDbWritesTheElementsOfItsCategories()
        {
            Host host = new Host(Model);
            Assert.Equal(Result.Succeeded, host.Run(new CExtSaveVirtualDb(), out _));
            // The export is written next to the document, under a name built from the project name
            // and ".vdb.xml".
            string file = Path.Combine(Path.GetDirectoryName(host.Doc.PathName), "Project tools example.vdb.xml");
            try
            {
                XElement db = XDocument.Load(file).Root;
                Assert.Equal(new long[] { 100, 101, 102, 110, 111, 200, 210, 220, 221, 230, 240, 241 },
                    db.Elements("Element").Select(e => (long)e.Attribute("id")).OrderBy(v => v));
                XElement duct = db.Elements("Element").Single(e => (long)e.Attribute("id") == 100);
                // Duct 100's connectors record the ids of the elements they join: 200 and 210.
                Assert.Equal(new[] { "200", "210" }, duct.Elements("Connector").Select(c => (string)c.Attribute("joins")));
                // Both commands use the same set of categories.
                Assert.Equal(CRevVirtualDb.categories(typeof(CExtSaveVirtualDb)), CRevVirtualDb.categories(typeof(CExtQmodelExtractor)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SynchParametersTakeTheSharedValuesOfTheLinkedObjectsInTheirPlace()
        {
            // The link's relative file name is made absolute, so the link file is found from the
            // test's directory.
            Host host = new Host(model("project-tools-link.json", Path.GetFullPath(Path.Combine(Examples, "project-tools-link.json"))));
            UIDocument uiDocument = new UIDocument(host.Doc);
            uiDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(240) });
            // With only 240 selected, only 240 takes its RoomCode from the link. The dialog
            // reports one value on one object.
            new CRevSynchParameters(uiDocument).run();
            Assert.Equal(new[] { "A101", "" }, new long[] { 240, 241 }.Select(id => host.Get<Element>(id).LookupParameter("RoomCode").AsString()));
            Assert.Equal("[TaskDialog] Synch Parameters: 1 values of 1 objects synchronized from the links.", TaskDialog.Shown.Last());

            uiDocument.Selection.SetElementIds(new List<ElementId>());
            // With an empty selection, every linked object is synced, so 241 also gets A102.
            new CRevSynchParameters(uiDocument).run();
            Assert.Equal(new[] { "A101", "A102" }, new long[] { 240, 241 }.Select(id => host.Get<Element>(id).LookupParameter("RoomCode").AsString()));

            // A link whose file is not there is not loaded.
            new CRevSynchParameters(new UIDocument(new Host(model("project-tools-link.json", "missing.json")).Doc)).run();
            Assert.Contains("no loaded links", TaskDialog.Shown.Last());
        }

        [Fact]
        public void ProductPropertiesShowTheProductsValuesAndItsCloudPropertiesTheSharedOnes()
        {
            // Element 240 is selected through the model JSON, because show reads the current
            // selection.
            Host host = new Host(Model.Replace("\"activeView\": 20,", "\"activeView\": 20, \"selection\": [240],"));
            CRevProductProperties.show(new UIDocument(host.Doc), "Product Properties", null);
            Assert.Equal("[TaskDialog] Product Properties: Lumo Downlight: DL 12 W\nALL_MODEL_MANUFACTURER: Lumo\nCLOUD_Id: c-4711\nmaLocalClassificationCode: L-DL\n"
                + "ManufacturerParamId: Lumo\nManufacturerParamId: Lumo\nProductURLMeasurementParamId: https://lumo.example/dl12/photometry\nRoomCode: ", TaskDialog.Shown.Last());
            // properties with "CLOUD" returns only maLocalClassificationCode and RoomCode. It
            // returns neither CLOUD_Id nor the product's own values.
            Assert.Equal(new[] { "maLocalClassificationCode: L-DL", "RoomCode: " }, CRevProductProperties.properties(host.Get<Element>(240), "CLOUD"));
        }
    }
}
