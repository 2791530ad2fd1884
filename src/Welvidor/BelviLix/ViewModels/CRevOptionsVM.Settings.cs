/*
 * Loads the Options window's lists and values from two settings blocks, the user's (m_appSettings)
 * and the project's (m_prjSettings), and saveSettings writes them back to the same slots. Numbers
 * are read and written through unsafe pointers, and texts through CMrvSettingsText. Standards live
 * as enum numbers in SimpleItemVM.Role, and project options as ProjectOption bits packed into one
 * int. The init methods also hook list view events, so the warnings and filters react while the
 * window is open. The contextual tab's commands are stored apart, in a config file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Welvidor.WPFAPI.ViewModels;

using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common.Data.Serialization;

namespace Welvidor.BelviLix.ViewModels
{
	/// <summary>
	/// The Options' lists, their loading from the user's and the project's settings, and the saving
	/// back. Flags of the user's settings: systems word 1 hide empty systems, 2 ventilation, 4
	/// piping, 8 electrical, 16 local database as default, 32 supports and hangers, 64 schematics,
	/// 256 cloud; placement word 1 create similar, 2 draw segment. Flags of the project's options:
	/// the values of ProjectOption.
	/// </summary>
	internal partial class CRevOptionsVM
	{
		/// <summary>
		/// The project's option flags.
		/// </summary>
		[Flags]
		private enum ProjectOption
		{
			/// <summary>
			/// Stored together as one int in the project's Options value, so changing a bit value
			/// makes a stored int read back as different options.
			/// </summary>
			RoomAttenuation = 1,
			SimplifiedDpCalculation = 2,
			ZetaValue = 4,
			DrawnRootLength = 8,
			LengthFromPacketStartToPanel = 16,
			SprinklerCalculationDataDisabled = 32,
			ProjectSymbolFolder = 64
		}

		//--------------------------------------------------------------------------
		// Public functions

		/// <summary>
		/// Writes what the window holds back into the settings blocks and saves the contextual tab's
		/// commands; the caller saves the blocks. Pressure drop categories are kept only when all are
		/// valid.
		/// </summary>
		public unsafe void saveSettings()
		{
			// The two arrays pair up by index, so a new system flag needs an entry in both. For
			// example, hideEmptySystems and useCloud alone set bits 1 and 256. Bit 128 is not
			// among them.
			bool[] systems = { hideEmptySystems, useVentilation, usePiping, useElectrical, localDbAsDefault, useSupportAndHanger, useSchematic, useCloud };
			int[] systemFlags = { 1, 2, 4, 8, 16, 32, 64, 256 };
			for (int i = 0; i < systems.Length; i++)
			{
				CMrvAppSettings.setFlag(m_appSettings, CMrvAppSettings.Flags.Systems, systemFlags[i], systems[i]);
			}
			// The placement word has two flags of its own, written one at a time.
			CMrvAppSettings.setFlag(m_appSettings, CMrvAppSettings.Flags.Placement, 1, overrideCreateSimilar);
			CMrvAppSettings.setFlag(m_appSettings, CMrvAppSettings.Flags.Placement, 2, overrideDrawSegment);

			// Each browse field's text goes back to its own settings text slot, on both the
			// configuration list and the content list.
			CMrvSettingsText.set(Module1.MC_CONFIG_IFCFILE(m_appSettings), ifcConfBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_MERGEFILE(m_appSettings), pMergeConfBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_BATCHFILE(m_appSettings), batchConfBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_PMAPFILE(m_appSettings), pMapConfBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_ROOM_DATASTORE(m_appSettings), datasetFolderBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_CABLE_LAYOUT(m_appSettings), cableLayoutConfBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_TABFILE(m_appSettings), tabConfBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_LOCALDBFOLDER(m_appSettings), localDbFolderBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_DATAFOLDER(m_appSettings), dataFolderBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_SYMBOLS(m_appSettings), symbolFolderBrowse.TextField);
			CMrvSettingsText.set(Module1.MC_CONFIG_RESOURCEFOLDER(m_appSettings), userSymbolFolderBrowse.TextField);
			CMrvSettingsText.set(CMrvAppSettings.text(m_appSettings, CMrvAppSettings.Text.Language), selectedLanguage);
			CMrvSettingsText.set(CMrvAppSettings.text(m_appSettings, CMrvAppSettings.Text.OnlineDb), selectedonlineDb);
			// The shared parameter files are kept as one text joined by "|": the files a and b
			// become "a|b".
			CMrvSettingsText.set(CMrvAppSettings.text(m_appSettings, CMrvAppSettings.Text.SharedParameterFiles), String.Join("|", m_revOptions.sharedParameterFiles));

			CMrvSettingsText.set(CMrvProjectSettings.text(m_prjSettings, CMrvProjectSettings.Text.MarketArea), selectedMarketArea);
			saveStandard(CMrvProjectSettings.Value.VentStandard, selectedVentStandard);
			saveStandard(CMrvProjectSettings.Value.SoundFilter, selectedSoundFilter);
			saveStandard(CMrvProjectSettings.Value.DomesticWaterStandard, selectedDomesticWaterStandard);
			saveStandard(CMrvProjectSettings.Value.CirculationStandard, selectedCirculationStandard);
			saveStandard(CMrvProjectSettings.Value.SewerStandard, selectedSewerStandard);
			saveStandard(CMrvProjectSettings.Value.SprinklerStandard, selectedSprinklerStandard);
			saveStandard(CMrvProjectSettings.Value.GasStandard, selectedGasCalculationStandard);
			// The option bits are combined from the booleans, so room attenuation plus zeta value
			// stores 1 | 4 = 5. initCalculationStandards unpacks the same bits.
			ProjectOption options = (useRoomAttenuation ? ProjectOption.RoomAttenuation : 0)
				| (simplifiedDpCalculationEnabled ? ProjectOption.SimplifiedDpCalculation : 0)
				| (useZetaValue ? ProjectOption.ZetaValue : 0)
				| (includeDrawnRootLength ? ProjectOption.DrawnRootLength : 0)
				| (isIncludeLenFromPacketStartToPanel ? ProjectOption.LengthFromPacketStartToPanel : 0)
				| (sprinklerCalculationDataDisabled ? ProjectOption.SprinklerCalculationDataDisabled : 0)
				| (overrideProjectSymbolFolder ? ProjectOption.ProjectSymbolFolder : 0);
			*CMrvProjectSettings.value(m_prjSettings, CMrvProjectSettings.Value.Options) = (int)options;
			// The project symbol folder text is set before the folder settings are written into
			// the same project block.
			CMrvSettingsText.set(Module1.MC_CONFIG_PROJECTFOLDER(m_prjSettings), projectSymbolFolderBrowse.TextField);
			projectFolderSettings().write(m_prjSettings);
			// When any category is not valid, the stored category text is not touched, and the
			// previous categories stay.
			if (arePressureDropCategoriesValid())
			{
				PressureDropCategories categories = new PressureDropCategories();
				// The rows are read from the view's source collection, not through the view, so
				// categories of the discipline not shown are saved as well.
				foreach (CRevInputFieldWithUnitVM row in pressureDropCategoriesVm.CategoryList.SourceCollection)
				{
					// Rows with a blank label are dropped, and names are trimmed before they are
					// kept.
					if (!String.IsNullOrWhiteSpace(row.Label))
					{
						categories.categories.Add(new PressureDropCategories.Category { discipline = (int)row.GroupId, pressureDrop = row.Value, name = row.Label.Trim() });
					}
				}
				// The same format is used for writing here as for parse in
				// initPressureDropCategories.
				CMrvSettingsText.set(CMrvProjectSettings.text(m_prjSettings, CMrvProjectSettings.Text.PressureDropCategories), categories.toText(pdategoriesCurrentFormat));
			}

			CRevContextualTabConfig tabConfig = new CRevContextualTabConfig();
			fetchTabConfigOptions(tabConfig);
			// With no tab file given, the configuration goes to the default tab config path.
			tabConfig.save(String.IsNullOrEmpty(tabConfBrowse.TextField) ? CRevBelviLixRibbonUtils.defaultTabConfigPath : tabConfBrowse.TextField);
		}

		//--------------------------------------------------------------------------
		// Private functions
		private ListCollectionView createConfigurationFolderList()
		{
			// One file check is shared by the file entries. The room data store is the only folder
			// entry, and it gets the folder check.
			CRevBrowseEditAndButtonVM.ValidationDelegate file = new CRevBrowseEditAndButtonVM.ValidationDelegate(checkFile);
			List<CRevSelectConfigurationFolderVM> folders = new List<CRevSelectConfigurationFolderVM>
			{
				configurationFolder(ConfFolderId.cfId_IFC, "IFC configuration", BrowsePathType.bt_File, file),
				configurationFolder(ConfFolderId.cfId_PMAP, "Parameter mapping", BrowsePathType.bt_File, file),
				configurationFolder(ConfFolderId.cfId_PMERGE, "Parameter merge", BrowsePathType.bt_File, file),
				configurationFolder(ConfFolderId.cfId_BATCH, "Batch configuration", BrowsePathType.bt_File, file),
				configurationFolder(ConfFolderId.cfId_ROOM_DATASTORE, "Room data store", BrowsePathType.bt_Folder, new CRevBrowseEditAndButtonVM.ValidationDelegate(checkFolder)),
				configurationFolder(ConfFolderId.cfId_CABLE_LAYOUT, "Cable layout configuration", BrowsePathType.bt_File, file)
			};
			return new ListCollectionView(folders);
		}

		private CRevSelectConfigurationFolderVM configurationFolder(ConfFolderId id, String text, BrowsePathType type, CRevBrowseEditAndButtonVM.ValidationDelegate validation)
		{
			String browse = CRevString.localStr(25008, "Browse...");
			// The same label text goes both to the button's view model and to the entry.
			return new CRevSelectConfigurationFolderVM((int)id, text, new CRevBrowseEditAndButtonVM(browse), browse, type, validation);
		}

		/// <summary>
		/// The content folders; the data folder's browser checks the folder it is given.
		/// </summary>
		private ListCollectionView createContentFolderList()
		{
			// The data folder gets CRevDataFolderEditBrowse, built with this view model. The other
			// three get the plain browse button. All four share the folder check.
			String browse = CRevString.localStr(25008, "Browse...");
			CRevBrowseEditAndButtonVM.ValidationDelegate folder = new CRevBrowseEditAndButtonVM.ValidationDelegate(checkFolder);
			List<CRevSelectConfigurationFolderVM> folders = new List<CRevSelectConfigurationFolderVM>
			{
				new CRevSelectConfigurationFolderVM((int)ContentFolderId.LocalDbFolder, "Local database", new CRevBrowseEditAndButtonVM(browse), browse, BrowsePathType.bt_Folder, folder),
				new CRevSelectConfigurationFolderVM((int)ContentFolderId.DataFolder, "Data", new CRevDataFolderEditBrowse(this, browse), browse, BrowsePathType.bt_Folder, folder),
				new CRevSelectConfigurationFolderVM((int)ContentFolderId.SymbolFolder, "Symbols", new CRevBrowseEditAndButtonVM(browse), browse, BrowsePathType.bt_Folder, folder),
				new CRevSelectConfigurationFolderVM((int)ContentFolderId.UserSymbolFolder, "User symbols", new CRevBrowseEditAndButtonVM(browse), browse, BrowsePathType.bt_Folder, folder)
			};
			return new ListCollectionView(folders);
		}

		private ListCollectionView createSharedParamFileList()
		{
			// One item per shared parameter file, in the stored order. The items' Text1 is what
			// removal later matches.
			return new ListCollectionView(m_revOptions.sharedParameterFiles.Select(f => new SimpleItemVM(f)).ToList());
		}

		/// <summary>
		/// Adds the file just browsed to the shared parameter files, once.
		/// </summary>
		private void onNewSharedParamFile(object sender, EventArgs args)
		{
			String file = newSharedParamFile.TextField;
			// The check ignores case, so "C:\a.txt" is not added when "c:\A.TXT" is already there.
			// The field is cleared in every case.
			if (!String.IsNullOrEmpty(file) && !m_revOptions.sharedParameterFiles.Contains(file, StringComparer.OrdinalIgnoreCase))
			{
				// Both the option list and the view's source list change. Refresh is needed
				// because a plain List raises no change for the view.
				m_revOptions.sharedParameterFiles.Add(file);
				((List<SimpleItemVM>)sharedParameterFiles.SourceCollection).Add(new SimpleItemVM(file));
				sharedParameterFiles.Refresh();
			}
			newSharedParamFile.TextField = String.Empty;
		}

		private void removeSharedParamFileExec(object obj)
		{
			// Only the view's current item is removed; with none current, nothing changes.
			SimpleItemVM item = sharedParameterFiles.CurrentItem as SimpleItemVM;
			if (item != null)
			{
				// Removal from the string list matches the exact text of the item.
				m_revOptions.sharedParameterFiles.Remove(item.Text1);
				((List<SimpleItemVM>)sharedParameterFiles.SourceCollection).Remove(item);
				sharedParameterFiles.Refresh();
			}
		}

		/// <summary>
		/// The commands of the contextual tab, enabled as the saved configuration has them.
		/// </summary>
		private void initCommandSelection()
		{
			// One item for each entry of the contextual panel template, with the id taken from its
			// command type's CommandIdAttribute.
			List<CommandItemVM> commands = new CRevBelviLixRibbonPanelTemplateFactory().contextualPanelTemplate.items
				.Select(i => new CommandItemVM(i.text, (long)CommandIdAttribute.of(i.commandType))).ToList();
			SetPropertyValue("commandSelection", new CRevCommandSelectionVM(commands));
			CRevContextualTabConfig tabConfig = new CRevContextualTabConfig();
			// The saved configuration is read after the items exist, because setTabConfigOptions
			// marks those items.
			CRevBelviLixRibbonUtils.readTabConfig(ref tabConfig);
			setTabConfigOptions(tabConfig);
		}

		/// <summary>
		/// The market areas are the countries' two-letter codes; the project's own is chosen.
		/// </summary>
		private unsafe void initMaList()
		{
			// Every specific culture gives its region's two-letter code. A culture whose
			// RegionInfo throws ArgumentException is dropped. Codes are unique and sorted, so
			// en-US and es-US add "US" once.
			List<string> areas = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
				.Select(c => { try { return new RegionInfo(c.Name).TwoLetterISORegionName; } catch (ArgumentException) { return null; } })
				.Where(a => a != null && a.Length == 2).Distinct().OrderBy(a => a).ToList();
			SetPropertyValue("marketAreas", areas);
			selectedMarketArea = CMrvSettingsText.get(CMrvProjectSettings.text(m_prjSettings, CMrvProjectSettings.Text.MarketArea));
		}

		/// <summary>
		/// The standards the project's calculations can follow, each chosen as the project keeps it,
		/// and the project's calculation options. A project that already has a domestic water or
		/// sewer standard asks before it is changed.
		/// </summary>
		private unsafe void initCalculationStandards()
		{
			// The ventilation, sound filter and piping lists start empty. Sewer, sprinkler and gas
			// lists are empty too, since standardList gets no enum for them.
			SetPropertyValue("ventStandards", new List<SimpleItemVM>());
			SetPropertyValue("soundFilters", new List<SimpleItemVM>());
			SetPropertyValue("pipingStandards", new List<SimpleItemVM>());
			SetPropertyValue("domesticWaterStandards", standardList(typeof(CRevDomesticWaterStd)));
			SetPropertyValue("circulationStandards", standardList(typeof(mrvCirculationWaterStd.CirculationWaterStandardId)));
			SetPropertyValue("sewerStandards", standardList(null));
			SetPropertyValue("sprinklerStandards", standardList(null));
			SetPropertyValue("gasCalculationStandards", standardList(null));

			// The stored standards are read before anything is chosen. A warning is armed only
			// when the project already holds a nonzero standard.
			m_originalDWStandard = *CMrvProjectSettings.value(m_prjSettings, CMrvProjectSettings.Value.DomesticWaterStandard);
			m_originalSewerStandard = *CMrvProjectSettings.value(m_prjSettings, CMrvProjectSettings.Value.SewerStandard);
			m_showDWStandardWarning = m_originalDWStandard != 0;
			m_showSewerStandardWarning = m_originalSewerStandard != 0;
			selectedDomesticWaterStandard = chooseStandard(domesticWaterStandards, CMrvProjectSettings.Value.DomesticWaterStandard);
			selectedCirculationStandard = chooseStandard(circulationStandards, CMrvProjectSettings.Value.CirculationStandard);
			selectedSewerStandard = chooseStandard(sewerStandards, CMrvProjectSettings.Value.SewerStandard);
			selectedSprinklerStandard = chooseStandard(sprinklerStandards, CMrvProjectSettings.Value.SprinklerStandard);
			selectedGasCalculationStandard = chooseStandard(gasCalculationStandards, CMrvProjectSettings.Value.GasStandard);
			// The circulation standard follows the stored domestic water standard first, then
			// follows each new current item. With no item current, 0 is passed.
			updateDWCirculationStandard(m_originalDWStandard);
			domesticWaterStandards.CurrentChanged += (sender, args) =>
			{
				selectedDomesticWaterStandard = domesticWaterStandards.CurrentItem as SimpleItemVM;
				updateDWCirculationStandard(selectedDomesticWaterStandard == null ? 0 : selectedDomesticWaterStandard.Role);
			};

			// The reverse of the packing in saveSettings: each boolean is true when its bit is set
			// in the stored int.
			ProjectOption options = (ProjectOption)(*CMrvProjectSettings.value(m_prjSettings, CMrvProjectSettings.Value.Options));
			useRoomAttenuation = options.HasFlag(ProjectOption.RoomAttenuation);
			simplifiedDpCalculationEnabled = options.HasFlag(ProjectOption.SimplifiedDpCalculation);
			useZetaValue = options.HasFlag(ProjectOption.ZetaValue);
			includeDrawnRootLength = options.HasFlag(ProjectOption.DrawnRootLength);
			isIncludeLenFromPacketStartToPanel = options.HasFlag(ProjectOption.LengthFromPacketStartToPanel);
			sprinklerCalculationDataDisabled = options.HasFlag(ProjectOption.SprinklerCalculationDataDisabled);
			overrideProjectSymbolFolder = options.HasFlag(ProjectOption.ProjectSymbolFolder);
		}

		/// <summary>
		/// The standards of the enum, each an item with its number as Role; none without an enum.
		/// </summary>
		private static ListCollectionView standardList(Type standards)
		{
			List<SimpleItemVM> items = new List<SimpleItemVM>();
			if (standards != null)
			{
				// The items follow the enum's order, with Role holding the enum's number.
				foreach (object standard in Enum.GetValues(standards))
				{
					String name = standard.ToString();
					// The text is the name after its last underscore, so A_B_C shows "C". A name
					// without an underscore gives LastIndexOf -1 and is shown whole.
					items.Add(new SimpleItemVM(name.Substring(name.LastIndexOf('_') + 1)) { Role = (int)standard });
				}
			}
			return new ListCollectionView(items);
		}

		/// <summary>
		/// The list's item of the project's standard, made current; null when it has none.
		/// </summary>
		private unsafe SimpleItemVM chooseStandard(ListCollectionView standards, CMrvProjectSettings.Value id)
		{
			// When no item has the stored number (for example, any stored value in an empty list),
			// chosen is null and the view moves to no current item.
			int kept = *CMrvProjectSettings.value(m_prjSettings, id);
			SimpleItemVM chosen = standards.Cast<SimpleItemVM>().FirstOrDefault(s => s.Role == kept);
			standards.MoveCurrentTo(chosen);
			return chosen;
		}

		/// <summary>
		/// Keeps the chosen standard's number; with none chosen, the project keeps what it had.
		/// </summary>
		private unsafe void saveStandard(CMrvProjectSettings.Value id, SimpleItemVM standard)
		{
			// A null selection leaves the stored number as it was.
			if (standard != null)
			{
				*CMrvProjectSettings.value(m_prjSettings, id) = standard.Role;
			}
		}

		private unsafe void initProjectFolderSettings()
		{
			CRevProjectFolderSettings folderSettings = CRevProjectFolderSettings.read(m_prjSettings);
			// Every ConfFolderId gets its property set from the same folder settings, read once.
			foreach (ConfFolderId id in Enum.GetValues(typeof(ConfFolderId)))
			{
				initProjectFolderProperty(id, folderSettings);
			}
		}

		/// <summary>
		/// The add-in's texts are English.
		/// </summary>
		private unsafe void initLanguageList()
		{
			SetPropertyValue("languages", new List<string> { "English" });
			String language = CMrvSettingsText.get(CMrvAppSettings.text(m_appSettings, CMrvAppSettings.Text.Language));
			// An empty stored language falls back to "English".
			selectedLanguage = String.IsNullOrEmpty(language) ? "English" : language;
		}

		/// <summary>
		/// The project's pressure drop categories, shown for the discipline chosen last time.
		/// </summary>
		private unsafe void initPressureDropCategories()
		{
			// Parsed with the same format that saveSettings writes with.
			m_pdCategories = PressureDropCategories.parse(CMrvSettingsText.get(CMrvProjectSettings.text(m_prjSettings, CMrvProjectSettings.Text.PressureDropCategories)), pdategoriesCurrentFormat);
			List<SimpleItemVM> disciplines = new List<SimpleItemVM>
			{
				new SimpleItemVM("Ventilation", 0),
				new SimpleItemVM("Piping", 1)
			};
			List<CRevInputFieldWithUnitVM> rows = m_pdCategories.categories
				.Select(c => new CRevInputFieldWithUnitVM(c.name, "Pa/m", c.discipline, c.pressureDrop)).ToList();
			ListCollectionView disciplineView = new ListCollectionView(disciplines);
			ListCollectionView categoryView = new ListCollectionView(rows);
			SetPropertyValue("pressureDropCategoriesVm", new CRevPressureDropByCategoryVM(disciplineView, categoryView));
			// The remembered index is capped at the last discipline, so 5 becomes 1.
			disciplineView.MoveCurrentToPosition(Math.Min(m_previousDisciplineIndex, disciplines.Count - 1));
			// The filter reads the discipline shown, so it comes after the view model is set.
			categoryView.Filter = new Predicate<object>(filterPressureDropCategory);
			disciplineView.CurrentChanged += (sender, args) =>
			{
				// CurrentPosition is -1 when no discipline is current, so it is raised to 0 before
				// being remembered.
				m_previousDisciplineIndex = Math.Max(0, disciplineView.CurrentPosition);
				categoryView.Refresh();
			};
		}

		/// <summary>
		/// The online database the user chose last time.
		/// </summary>
		private unsafe void initServersList()
		{
			String server = CMrvSettingsText.get(CMrvAppSettings.text(m_appSettings, CMrvAppSettings.Text.OnlineDb));
			// The list holds only the saved server, and it is empty when none was saved.
			SetPropertyValue("onlineDbs", String.IsNullOrEmpty(server) ? new List<string>() : new List<string> { server });
			selectedonlineDb = server;
		}

		/// <summary>
		/// Leaving the project's own domestic water standard asks first; a No keeps it.
		/// </summary>
		private void ondomesticWaterStandardChanging(object sender, CurrentChangingEventArgs args)
		{
			SimpleItemVM current = domesticWaterStandards.CurrentItem as SimpleItemVM;
			if (m_showDWStandardWarning && current != null && current.Role == m_originalDWStandard)
			{
				// The flag is raised and lowered at once, and warningResult is read right after,
				// so the answer must be in place by the time the setters return.
				confirmDomesticWaterStandardChange = true;
				confirmDomesticWaterStandardChange = false;
				if (warningResult != MessageBoxResult.Yes && args.IsCancelable)
				{
					args.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Leaving the project's own sewer standard asks first, in the same way as the domestic
		/// water standard. Any answer but Yes cancels the move when the view allows it.
		/// </summary>
		private void onsewerStandardChanging(object sender, CurrentChangingEventArgs args)
		{
			SimpleItemVM current = sewerStandards.CurrentItem as SimpleItemVM;
			if (m_showSewerStandardWarning && current != null && current.Role == m_originalSewerStandard)
			{
				confirmSewerStandardChange = true;
				confirmSewerStandardChange = false;
				if (warningResult != MessageBoxResult.Yes && args.IsCancelable)
				{
					args.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Adds a category to the discipline shown, for the user to name and give its pressure drop.
		/// </summary>
		private void editPressureDropCategoriesCmd(object obj)
		{
			// With no discipline shown, no row is added.
			SimpleItemVM discipline = pressureDropCategoriesVm.Disciplines.CurrentItem as SimpleItemVM;
			if (discipline == null)
			{
				return;
			}
			List<CRevInputFieldWithUnitVM> rows = (List<CRevInputFieldWithUnitVM>)pressureDropCategoriesVm.CategoryList.SourceCollection;
			// The new name counts only the rows of the shown discipline: with two Piping rows, it
			// is "Category 3". It starts at 1.0, which passes the above-zero check.
			rows.Add(new CRevInputFieldWithUnitVM("Category " + (rows.Count(r => r.GroupId == discipline.Id) + 1), "Pa/m", discipline.Id, 1.0));
			// Refresh makes the filtered view show the row added to its source list.
			pressureDropCategoriesVm.CategoryList.Refresh();
		}
	}
}
