/*
 * Covers the Options and System Types features: the commands that open them, applying edited MEP
 * system types, the readers behind the system types window, classification codes from the dataset,
 * round trips of user and project settings, binding of shared parameters, and the lists that the
 * Options save. The host example's system-types model is read once into Model, and each test
 * builds its own Host from it, some after replacing text to change the project's parameters or
 * dataset. Native settings objects come from load and must be released with Delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Common.Data.Serialization;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Element;
using Welvidor.WPFAPI.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    public class OptionsAndSystemTypesTests
    {
        /// <summary>The host example's model: ventilation and piping system types, a fluid, a line pattern and a material.</summary>
        private static readonly string Model = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost/system-types-model.json"));

        [Theory]
        [InlineData(typeof(CExtSettings))]
        [InlineData(typeof(CExtDesignData))]
        public void ACommandReachesItsViewModel(Type command)
        {
            // Each case gets a fresh host, so the two commands do not share a document.
            Host host = new Host(Model);

            // WPF does not run under Mono: loading the view model's lists is as far as the command gets here.
            Assert.Equal(Result.Failed, host.Run((IExternalCommand)Activator.CreateInstance(command), out string message));
            // The failure is written to the host's journal as a TypeLoadException raised in the
            // command's own performCommandTasks, which ties the failure to the named command.
            Assert.Contains(host.App.Journal, line => line.StartsWith("System.TypeLoadException") && line.Contains(command.Name + ".performCommandTasks"));
        }

        [Fact]
        public void OkAppliesTheEditedSystemTypesInOneTransaction()
        {
            Host host = new Host(Model);
            MEPSystemType supply = host.Get<MEPSystemType>(50), heating = host.Get<MEPSystemType>(52);
            // The list holds three kinds of change: 51 is deleted, 50 is edited in place, and 52
            // is the source of a new type, Heating Supply 1, marked isNew.
            List<SystemTypeChange> changes = new List<SystemTypeChange>
            {
                new SystemTypeChange { systemType = host.Get<MEPSystemType>(51), isDeleted = true },
                new SystemTypeChange { systemType = supply, name = "Supply Air 2", abbreviation = "SA2", calculationLevel = SystemCalculationLevel.Flow,
                    lineWeight = 5, linePatternId = new ElementId(40), materialId = new ElementId(41), classification = new[] { "G", "L", "T", "C", "A" } },
                new SystemTypeChange { systemType = heating, isNew = true, name = "Heating Supply 1", fluidTypeId = new ElementId(42), temperature = 20.0,
                    lineColor = new Color(255, 0, 0) }
            };

            // apply returns true once it has carried out the changes.
            Assert.True(SystemTypeChange.apply(changes));

            Assert.Null(host.Doc.GetElement(new ElementId(51)));
            // Supply takes every edited field. Its LineColor ends up invalid because the change
            // sets no colour, and maSystemType receives "T", the third entry of the classification
            // array.
            Assert.Equal(new object[] { "Supply Air 2", "SA2", SystemCalculationLevel.Flow, 5, 40L, 41L, false, "T" },
                new object[] { supply.Name, supply.Abbreviation, supply.CalculationLevel, supply.LineWeight, supply.LinePatternId.Value, supply.MaterialId.Value,
                    supply.LineColor.IsValid, supply.LookupParameter("maSystemType").AsString() });
            MEPSystemType copy = new FilteredElementCollector(host.Doc).OfClass(typeof(MEPSystemType)).Cast<MEPSystemType>().Single(t => t.Name == "Heating Supply 1");
            // The copy's calculation level is Flow even though its change sets none.
            Assert.Equal(SystemCalculationLevel.Flow, copy.CalculationLevel);
            // The 20.0 °C given for the copy is stored as 293.15 K, Revit's internal temperature
            // unit.
            Assert.Equal(293.15, copy.get_Parameter(BuiltInParameter.RBS_PIPE_FLUID_TEMPERATURE_PARAM).AsDouble(), 6);
            Assert.Equal(new byte[] { 255, 0, 0 }, new[] { copy.LineColor.Red, copy.LineColor.Green, copy.LineColor.Blue });
            // The source heating type keeps its own 333.15 K, so the new temperature went to the
            // copy only.
            Assert.Equal(333.15, heating.get_Parameter(BuiltInParameter.RBS_PIPE_FLUID_TEMPERATURE_PARAM).AsDouble(), 6);
            // An empty list applies nothing and returns false.
            Assert.False(SystemTypeChange.apply(new List<SystemTypeChange>()));
        }

        [Fact]
        public void TheSystemTypesWindowReadsTheProjectsTypesFluidsAndFilters()
        {
            Host host = new Host(Model);

            // Maps each ventilation system type's id to the systems that use that type.
            var ventilation = ElementIter.MEPSystemsOfSystemTypeMapping(host.Doc, ViewDiscipline.Mechanical);
            Assert.Equal(new long[] { 50, 51 }, ventilation.Keys.Select(id => id.Value).OrderBy(v => v));
            Assert.Equal(60, ventilation[new ElementId(50)].Single().Id.Value);
            // A type that no system uses keeps its key, with an empty list.
            Assert.Empty(ventilation[new ElementId(51)]);
            Assert.Equal(new long[] { 52 }, ElementIter.MEPSystemsOfSystemTypeMapping(host.Doc, ViewDiscipline.Plumbing).Keys.Select(id => id.Value));
            // The single fluid's temperatures come back in °C; rounding to six places absorbs
            // conversion noise.
            Assert.Equal(new[] { 10.0, 20.0, 60.0 }, CRevFluid.getAllFluidTypes(host.Doc).Single().exactTemperatures_C.Select(t => Math.Round(t, 6)));

            // A duplicate is named after its source: the number it ends in goes up, keeping its width.
            Assert.Equal(new[] { "Supply", "Supply 10", "A-010", "100" }, new[] { "Supply", "Supply 9", "A-009", "99" }.Select(CRevString.increaseNumberEndOfStr));

            List<SimpleItemVM> filters = new List<SimpleItemVM> { new SimpleItemVM("Supply Air", 1), new SimpleItemVM("Exhaust Air", 2) };
            // The filter list follows the items' IsSelected state, and every item starts out
            // active.
            CRevFilterListVM filterList = CRevFilterListVM.genericFilterList(filters);
            int told = 0;
            filterList.actionChangedFilter = o => told++;
            Assert.True(filterList.isFilterItemActive(1) && filterList.isFilterItemActive(2));
            // Deselecting one item directly makes that item inactive, while its neighbour stays
            // active.
            filters[0].IsSelected = false;
            Assert.False(filterList.isFilterItemActive(1));
            Assert.True(filterList.isFilterItemActive(2));
            // Select None leaves no item active.
            filterList.SelectNoneCmd.Execute(null);
            Assert.False(filterList.isFilterItemActive(2));
            // actionChangedFilter ran twice: once for the single deselection and once for Select
            // None.
            Assert.Equal(2, told);
        }

        [Fact]
        public void AClassificationCodeComesFromTheDatasetsActiveClassification()
        {
            // A unique dataset name points to a folder that does not exist yet, so no
            // classification file can be found at first.
            string dataset = "belvilix-test-" + Guid.NewGuid().ToString("N");
            // Replacing the model's PROJECT_DATASET value "Office" makes the project use the new
            // dataset.
            Host host = new Host(Model.Replace("\"PROJECT_DATASET\": \"Office\"", "\"PROJECT_DATASET\": \"" + dataset + "\""));
            CRevDocument rdoc = CRevDocument.get(host.Doc);
            List<int> air = new List<int> { (int)MEPSystemClassification.SupplyAir, (int)MEPSystemClassification.ExhaustAir };
            string cl = null, cd = null, co = null, ty = null, ab = null;

            // Without a file the selection fails and reports ErrorNoClassifications through error;
            // the ref strings are not checked.
            Assert.False(CRevClassificationHandler.selectSystemClassification(rdoc, air, ref cl, ref cd, ref co, ref ty, ref ab, out var error));
            Assert.Equal(CRevClassificationHandler.AdditionalErrorCodes.ErrorNoClassifications, error);
            string folder = Path.GetDirectoryName(CRevClassificationHandler.classificationFile(rdoc));
            Directory.CreateDirectory(folder);
            try
            {
                // Each line is tab-separated: system classification, classification, class, code,
                // type, abbreviation; a line starting with # serves as the header.
                File.WriteAllLines(Path.Combine(folder, "SystemClassification.txt"), new[]
                {
                    "# system classification, classification, class, code, type, abbreviation",
                    "SupplyAir\tCCS\tL\t5711\tSupply\tSA", "ExhaustAir\tCCS\tL\t5712\tExhaust\tEA", "SupplyHydronic\tCCS\tH\t5411\tHeating\tHS"
                });
                // Only the two air classifications asked for are returned, in the order of air,
                // and index 2 of each entry holds the code from the file's fourth column.
                Assert.Equal(new[] { "5711", "5712" }, CRevClassificationHandler.systemClassificationCodes(rdoc, air).Select(c => c[2]));
            }
            finally
            {
                // The whole dataset folder is removed so the test leaves nothing behind.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public unsafe void TheOptionsKeepTheUsersSettingsInTheirFileAndTheProjectsInProjectInformation()
        {
            // The settings file sits in a new temp folder, so the first load starts from a file
            // that does not exist.
            string file = Path.Combine(Path.GetTempPath(), "belvilix-settings-" + Guid.NewGuid().ToString("N"), "Settings.txt");
            CMrvAppSettings* app = CMrvAppSettings.load(file);
            // Systems flag 4 and Placement flag 2 are switched on.
            CMrvAppSettings.setFlag(app, CMrvAppSettings.Flags.Systems, 4, true);
            CMrvAppSettings.setFlag(app, CMrvAppSettings.Flags.Placement, 2, true);
            // A data folder containing a newline checks that the text survives save and load
            // exactly as written.
            CMrvSettingsText.set(Module1.MC_CONFIG_DATAFOLDER(app), "C:\\Data\nx");
            CMrvAppSettings.save(app, file);
            CMrvAppSettings.Delete(app);
            app = CMrvAppSettings.load(file);
            // After reloading from the file, LE reads flag 4 as set and flag 2 as unset, FR reads
            // flag 2 as set and flag 1 as unset, and the folder text keeps its newline.
            Assert.Equal(new object[] { true, false, false, true, "C:\\Data\nx" }, new object[] { Module1.MC_APPSETTINGS_LE(app, 4), Module1.MC_APPSETTINGS_LE(app, 2),
                Module1.MC_APPSETTINGS_FR(app, 1), Module1.MC_APPSETTINGS_FR(app, 2), new string(Module1.toWideChars(Module1.MC_CONFIG_DATAFOLDER(app))) });
            CMrvAppSettings.Delete(app);

            Host host = new Host(Model);
            // The project settings are loaded from the document's project information.
            CMrvProjectSettings* project = CMrvProjectSettings.load(host.Doc);
            CMrvSettingsText.set(CMrvProjectSettings.text(project, CMrvProjectSettings.Text.MarketArea), "SE");
            *CMrvProjectSettings.value(project, CMrvProjectSettings.Value.DomesticWaterStandard) = (int)CRevDomesticWaterStd.DomesticWaterStandardID_Swiss;
            CRevProjectFolderSettings folders = new CRevProjectFolderSettings();
            // The batch folder gets a project override pointing to C:\Batch.
            folders.items.Add(new CRevProjectFolderItem((long)ConfFolderId.cfId_BATCH, true, "C:\\Batch"));
            folders.write(project);
            // save writes the settings back into project information and reports success.
            Assert.True(CMrvProjectSettings.save(project, host.Doc));
            CMrvProjectSettings.Delete(project);

            // Calculations and the add-in's information read the project's settings where the Options keep them.
            Assert.Equal("SE", CRevDocument.get(host.Doc).marketArea);
            // CRevDocument reads the domestic water standard from the place where the Options
            // saved it.
            Assert.Equal((int)CRevDomesticWaterStd.DomesticWaterStandardID_Swiss, CRevDocument.get(host.Doc).domesticWaterStandard);
            project = CMrvProjectSettings.load(host.Doc);
            // After a fresh load, batch still holds its override and its path.
            CRevProjectFolderItem batch = CRevProjectFolderSettings.read(project).itemById(ConfFolderId.cfId_BATCH);
            Assert.True(batch.isProjectOverride && batch.folder == "C:\\Batch");
            // IFC, which was never set, is not overridden.
            Assert.False(CRevProjectFolderSettings.read(project).itemById(ConfFolderId.cfId_IFC).isProjectOverride);
            CMrvProjectSettings.Delete(project);
        }

        [Fact]
        public unsafe void AddAndRemoveParametersBindBelviLixsParametersFromTheSharedParameterFile()
        {
            // Replacing the three project parameters with PROJECT_NAME leaves the project without
            // its settings parameters, so nothing can be saved until they are bound.
            Host host = new Host(Model.Replace("\"PROJECT_DOMESTIC_WATER_STANDARD\": 0, \"PROJECT_GAS_STANDARD\": 0, \"PROJECT_SETTINGS\": \"\"", "\"PROJECT_NAME\": \"Office\""));
            string shared = Path.GetTempFileName();
            // A shared parameter file that defines only PROJECT_SETTINGS, under a fixed GUID.
            File.WriteAllLines(shared, new[] { "*GROUP\tID\tNAME", "GROUP\t1\tProject", "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP", "PARAM\t6d2b4c1e-0a6f-4b8e-9d55-0c1b7f2e3a10\tPROJECT_SETTINGS\tTEXT\t\t1" });
            // The Options start with a single shared parameter file path, and that file does not
            // exist.
            CRevBelviLixOptions options = new CRevBelviLixOptions(host.Doc, new List<string> { Path.Combine(Path.GetTempPath(), "missing.txt") });
            CMrvProjectSettings* project = CMrvProjectSettings.load(host.Doc);

            // Saving fails while the parameters are missing.
            Assert.False(CMrvProjectSettings.save(project, host.Doc));
            // Adding fails while the only listed file is missing.
            Assert.False(options.addSharedParameters());
            options.sharedParameterFiles.Add(shared);
            // Once the written file is listed, binding succeeds, and after that saving works.
            Assert.True(options.addSharedParameters());
            Assert.True(CMrvProjectSettings.save(project, host.Doc));

            Parameter settings = host.Doc.ProjectInformation.LookupParameter("PROJECT_SETTINGS");
            // PROJECT_SETTINGS is bound with the GUID taken from the file.
            Assert.Equal(new Guid("6d2b4c1e-0a6f-4b8e-9d55-0c1b7f2e3a10"), settings.GUID);
            // PROJECT_GAS_STANDARD, which the file lacked, is bound as an integer and also written
            // into the file.
            Assert.Equal(StorageType.Integer, host.Doc.ProjectInformation.LookupParameter("PROJECT_GAS_STANDARD").StorageType);
            // The system types receive maSystemType as well.
            Assert.NotNull(host.Get<MEPSystemType>(52).LookupParameter("maSystemType"));
            Assert.Contains("PROJECT_GAS_STANDARD", File.ReadAllText(shared));

            // Removing unbinds the parameters from project information and from the system types,
            // so saving fails again.
            Assert.True(options.removeSharedParameters());
            Assert.Null(host.Doc.ProjectInformation.LookupParameter("PROJECT_SETTINGS"));
            Assert.Null(host.Get<MEPSystemType>(50).LookupParameter("maGlobalClassificationCode"));
            Assert.False(CMrvProjectSettings.save(project, host.Doc));
            CMrvProjectSettings.Delete(project);
        }

        [Fact]
        public void TheOptionsListsKeepTheirValuesAsTheyAreSaved()
        {
            PressureDropCategories categories = new PressureDropCategories();
            categories.categories.Add(new PressureDropCategories.Category { discipline = 1, pressureDrop = 1.5, name = "Main; riser" });
            // Categories written with key "192" and parsed with the same key come back with their
            // discipline, their drop and a name containing a semicolon.
            PressureDropCategories read = PressureDropCategories.parse(categories.toText("192"), "192");
            Assert.Equal(new object[] { 1, 1.5, "Main; riser" }, new object[] { read.categories[0].discipline, read.categories[0].pressureDrop, read.categories[0].name });
            // Parsed with a different key, the same text yields no categories.
            Assert.Empty(PressureDropCategories.parse(categories.toText("191"), "192").categories);

            CRevContextualTabConfig tabConfig = new CRevContextualTabConfig();
            // Only the 3D section command is disabled; every other item keeps its default.
            tabConfig.itemByCommandId((long)Welvidor.BelviLix.Command.CommandId.D3Dsection).enabled = false;
            string file = Path.GetTempFileName();
            tabConfig.save(file);
            // The disabled state survives save and load, and an untouched command stays enabled.
            Assert.False(CRevContextualTabConfig.load(file).isItemEnabled((int)Welvidor.BelviLix.Command.CommandId.D3Dsection));
            Assert.True(CRevContextualTabConfig.load(file).itemByCommandId((long)Welvidor.BelviLix.Command.CommandId.AboutBelviLix).enabled);

            // The units page shows a value as the project rounds it, with the unit's symbol.
            CRevUnit airFlow = new CRevUnit(SpecTypeId.AirFlow, new Host(Model).Doc.GetUnits());
            string label = "";
            // The project's air flow unit has a symbol, L/s, and rounds to one decimal place.
            Assert.True(CRevUnitUtils.getUnitLabel(airFlow.uiUnit, ref label));
            Assert.Equal(new object[] { 1, "L/s" }, new object[] { airFlow.decimalCount, label });
            // General has no unit symbol, so getUnitLabel returns false.
            Assert.False(CRevUnitUtils.getUnitLabel(UnitTypeId.General, ref label));
        }
    }
}
