/*
 * Loads application and project settings from native structures into bindable properties for a WPF
 * options window in Revit. It also builds the folder, unit and calculation-standard lists the
 * window shows, and wires relay commands for shared parameters, project units, contextual tab
 * setup and pressure-drop categories. Most public properties keep their values in WindowVM's store
 * through PropertyValue and SetPropertyValue, keyed by the property name as a string, so a renamed
 * property must keep its key in step. The constructor must fill the folder lists before the browse
 * properties that are taken from their entries, and it runs initSettings before hooking the
 * selection-change handlers. Whenever the selected configuration or content folder changes, that
 * folder's browse fields are validated again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.Resources;
using Welvidor.WPFAPI.Utils;

using Welvidor.BelviLix;
using Welvidor.BelviLix.Common.Data.Serialization;

namespace Welvidor.BelviLix.ViewModels
{
	[System.Reflection.DefaultMember("Item")]
	// 'internal' since ViewModel's are never exposed outside of DLL:s.
	internal partial class CRevOptionsVM : WindowVM
	{
		//==========================================================================
		private const string pdategoriesCurrentFormat = "192";
		/// <summary>
		/// Backing fields for the command properties below. The constructor assigns each of them
		/// once.
		/// </summary>
		private RelayCommand m_addParamsButtonClickedCmd;
		private RelayCommand m_removeParamsButtonClickedCmd;
		private RelayCommand m_changeUnitsButtonClickedCmd;
		private RelayCommand m_showContextualConfCmd;
		private RelayCommand m_editPressureDropCategoriesCommand;
		private RelayCommand m_removeSharedParamFileCmd;
		/// <summary>
		/// Raw pointers to the native project and application settings. Every read in initSettings
		/// goes through Module1 helpers that take these pointers, so both must stay valid while
		/// this view model reads settings.
		/// </summary>
		private unsafe CMrvProjectSettings *m_prjSettings;
		private unsafe CMrvAppSettings *m_appSettings;
		/// <summary>
		/// Shared-parameter add and remove requests are passed to this object unchanged.
		/// </summary>
		CRevBelviLixOptions m_revOptions;
		/// <summary>
		/// Used both to post Revit commands and to read the active document's unit settings when
		/// the unit lists are built.
		/// </summary>
		UIApplication m_uiApplication = null;
		private bool m_showDWStandardWarning = false;
		private int m_originalDWStandard;
		private bool m_showSewerStandardWarning = false;
		private int m_originalSewerStandard;
		/// <summary>
		/// Static, so every instance shares this one value and it outlives any single window.
		/// </summary>
		private static int m_previousDisciplineIndex = 0;
		private PressureDropCategories m_pdCategories;

		//==========================================================================
		public virtual CRevCommandSelectionVM commandSelection { get { return PropertyValue<CRevCommandSelectionVM>("commandSelection"); } }
		/// <summary>
		/// The property name string given to PropertyValue and SetPropertyValue is the storage key.
		/// It must match the binding path exactly, or the view reads an empty store entry.
		/// </summary>
		public virtual List<string> languages { get { return PropertyValue<List<string>>("languages"); } }
		public virtual string selectedLanguage
		{
			get { return PropertyValue<string>("selectedLanguage"); }
			set { SetPropertyValue("selectedLanguage", value); }
		}

		// Checkbox values (is each system used?)
		public virtual bool useVentilation
		{
			get { return PropertyValue<bool>("useVentilation"); }
			set { SetPropertyValue("useVentilation", value); }
		}

		public virtual bool usePiping
		{
			get { return PropertyValue<bool>("usePiping"); }
			set { SetPropertyValue("usePiping", value); }
		}

		public virtual bool useElectrical
		{
			get { return PropertyValue<bool>("useElectrical"); }
			set { SetPropertyValue("useElectrical", value); }
		}

		public virtual bool useSchematic
		{
			get { return PropertyValue<bool>("useSchematic"); }
			set { SetPropertyValue("useSchematic", value); }
		}

		public virtual bool useSupportAndHanger
		{
			get { return PropertyValue<bool>("useSupportAndHanger"); }
			set { SetPropertyValue("useSupportAndHanger", value); }
		}

		public virtual bool useCloud
		{
			get { return PropertyValue<bool>("useCloud"); }
			set { SetPropertyValue("useCloud", value); }
		}

		public virtual bool hideEmptySystems
		{
			get { return PropertyValue<bool>("hideEmptySystems"); }
			set { SetPropertyValue("hideEmptySystems", value); }
		}

		public virtual bool localDbAsDefault
		{
			get { return PropertyValue<bool>("localDbAsDefault"); }
			set { SetPropertyValue("localDbAsDefault", value); }
		}

		public virtual bool overrideCreateSimilar
		{
			get { return PropertyValue<bool>("overrideCreateSimilar"); }
			set { SetPropertyValue("overrideCreateSimilar", value); }
		}

		public virtual bool overrideDrawSegment
		{
			get { return PropertyValue<bool>("overrideDrawSegment"); }
			set { SetPropertyValue("overrideDrawSegment", value); }
		}

		public virtual bool overrideProjectSymbolFolder
		{
			get { return PropertyValue<bool>("overrideProjectSymbolFolder"); }
			set { SetPropertyValue("overrideProjectSymbolFolder", value); }
		}

		/// <summary>
		/// These are not created here. The constructor fills them with the ConfFileBrowser of the
		/// matching entry in configurationFolders, so the view edits the same browse view model the
		/// folder list holds.
		/// </summary>
		public virtual CRevBrowseEditAndButtonVM ifcConfBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("ifcConfBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM tabConfBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("tabConfBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM pMergeConfBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("pMergeConfBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM batchConfBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("batchConfBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM pMapConfBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("pMapConfBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM datasetFolderBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("datasetFolderBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM cableLayoutConfBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("cableLayoutConfBrowse"); } }

		/// <summary>
		/// These hold the ProjectConfFileBrowser of the same folder entries, which is the
		/// project-level counterpart of each browse field above.
		/// </summary>
		public virtual CRevBrowseEditAndButtonVM ifcConfProjectBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("ifcConfProjectBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM pMergeConfProjectBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("pMergeConfProjectBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM batchConfProjectBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("batchConfProjectBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM pMapConfProjectBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("pMapConfProjectBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM datasetFolderProjectBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("datasetFolderProjectBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM cableLayoutConfProjectBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("cableLayoutConfProjectBrowse"); } }

		/// <summary>
		/// Taken from the SymbolFolder content entry's ProjectConfFileBrowser. initSettings fills
		/// it from the project settings, not from the application settings.
		/// </summary>
		public virtual CRevBrowseEditAndButtonVM projectSymbolFolderBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("projectSymbolFolderBrowse"); } }

		/// <summary>
		/// The collection views track a current item. The constructor hooks CurrentChanged on
		/// configurationFolders and contentFolders so that each selection change revalidates that
		/// entry.
		/// </summary>
		public virtual ListCollectionView configurationFolders { get { return PropertyValue<ListCollectionView>("configurationFolders"); } }
		public virtual ListCollectionView sharedParameterFiles { get { return PropertyValue<ListCollectionView>("sharedParameterFiles"); } }

		public virtual ListCollectionView contentFolders { get { return PropertyValue<ListCollectionView>("contentFolders"); } }
		public virtual CRevBrowseEditAndButtonVM newSharedParamFile { get { return PropertyValue<CRevBrowseEditAndButtonVM>("newSharedParamFile"); } }

		public virtual CRevBrowseEditAndButtonVM localDbFolderBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("localDbFolderBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM dataFolderBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("dataFolderBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM symbolFolderBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("symbolFolderBrowse"); } }
		public virtual CRevBrowseEditAndButtonVM userSymbolFolderBrowse { get { return PropertyValue<CRevBrowseEditAndButtonVM>("userSymbolFolderBrowse"); } }

		public virtual List<string> onlineDbs { get { return PropertyValue<List<string>>("onlineDbs"); } }
		public virtual string selectedonlineDb
		{
			get { return PropertyValue<string>("selectedonlineDb"); }
			set { SetPropertyValue("selectedonlineDb", value); }
		}
		public virtual List<string> marketAreas { get { return PropertyValue<List<string>>("marketAreas"); } }
		public virtual string selectedMarketArea
		{
			get { return PropertyValue<string>("selectedMarketArea"); }
			set { SetPropertyValue("selectedMarketArea", value); }
		}

		public virtual List<SimpleItemVM> ventStandards { get { return PropertyValue<List<SimpleItemVM>>("ventStandards"); } }
		public virtual List<SimpleItemVM> soundFilters { get { return PropertyValue<List<SimpleItemVM>>("soundFilters"); } }

		public virtual List<SimpleItemVM> pipingStandards { get { return PropertyValue<List<SimpleItemVM>>("pipingStandards"); } }
		/// <summary>
		/// The domestic-water and sewer views get CurrentChanging handlers in the constructor, so a
		/// change of selection in either can be intercepted before it takes effect.
		/// </summary>
		public virtual ListCollectionView domesticWaterStandards { get { return PropertyValue<ListCollectionView>("domesticWaterStandards"); } }
		public virtual ListCollectionView circulationStandards { get { return PropertyValue<ListCollectionView>("circulationStandards"); } }
		public virtual ListCollectionView sewerStandards { get { return PropertyValue<ListCollectionView>("sewerStandards"); } }
		public virtual ListCollectionView sprinklerStandards { get { return PropertyValue<ListCollectionView>("sprinklerStandards"); } }
		public virtual ListCollectionView gasCalculationStandards { get { return PropertyValue<ListCollectionView>("gasCalculationStandards"); } }

		public virtual SimpleItemVM selectedVentStandard
		{
			get { return PropertyValue<SimpleItemVM>("selectedVentStandard"); }
			set { SetPropertyValue("selectedVentStandard", value); }
		}
		public virtual SimpleItemVM selectedSoundFilter
		{
			get { return PropertyValue<SimpleItemVM>("selectedSoundFilter"); }
			set { SetPropertyValue("selectedSoundFilter", value); }
		}
		public virtual SimpleItemVM selectedDomesticWaterStandard
		{
			get { return PropertyValue<SimpleItemVM>("selectedDomesticWaterStandard"); }
			set { SetPropertyValue("selectedDomesticWaterStandard", value); }
		}
		public virtual SimpleItemVM selectedCirculationStandard
		{
			get { return PropertyValue<SimpleItemVM>("selectedCirculationStandard"); }
			set { SetPropertyValue("selectedCirculationStandard", value); }
		}
		public virtual SimpleItemVM selectedSewerStandard
		{
			get { return PropertyValue<SimpleItemVM>("selectedSewerStandard"); }
			set { SetPropertyValue("selectedSewerStandard", value); }
		}
		public virtual SimpleItemVM selectedSprinklerStandard
		{
			get { return PropertyValue<SimpleItemVM>("selectedSprinklerStandard"); }
			set { SetPropertyValue("selectedSprinklerStandard", value); }
		}
		public virtual SimpleItemVM selectedGasCalculationStandard
		{
			get { return PropertyValue<SimpleItemVM>("selectedGasCalculationStandard"); }
			set { SetPropertyValue("selectedGasCalculationStandard", value); }
		}
		public virtual bool sprinklerCalculationDataDisabled
		{
			get { return PropertyValue<bool>("sprinklerCalculationDataDisabled"); }
			set { SetPropertyValue("sprinklerCalculationDataDisabled", value); }
		}
		public virtual bool useRoomAttenuation
		{
			get { return PropertyValue<bool>("useRoomAttenuation"); }
			set { SetPropertyValue("useRoomAttenuation", value); }
		}
		public virtual bool simplifiedDpCalculationEnabled
		{
			get { return PropertyValue<bool>("simplifiedDpCalculationEnabled"); }
			set { SetPropertyValue("simplifiedDpCalculationEnabled", value); }
		}
		public virtual bool useZetaValue
		{
			get { return PropertyValue<bool>("useZetaValue"); }
			set { SetPropertyValue("useZetaValue", value); }
		}
		public virtual bool includeDrawnRootLength
		{
			get { return PropertyValue<bool>("includeDrawnRootLength"); }
			set { SetPropertyValue("includeDrawnRootLength", value); }
		}
		public virtual bool isIncludeLenFromPacketStartToPanel
		{
			get { return PropertyValue<bool>("isIncludeLenFromPacketStartToPanel"); }
			set { SetPropertyValue("isIncludeLenFromPacketStartToPanel", value); }
		}
		/// <summary>
		/// Written only by updateDWCirculationStandard. It is false when the domestic water
		/// standard fixes which circulation standard must be used.
		/// </summary>
		public virtual bool circStandardsEnabled
		{
			get { return PropertyValue<bool>("circStandardsEnabled"); }
			set { SetPropertyValue("circStandardsEnabled", value); }
		}

		//==========================================================================
		public virtual List<SimpleItemVM> hvacUnits { get { return PropertyValue<List<SimpleItemVM>>("hvacUnits"); } }
		public virtual List<SimpleItemVM> pipingUnits { get { return PropertyValue<List<SimpleItemVM>>("pipingUnits"); } }

		public virtual CRevPressureDropByCategoryVM pressureDropCategoriesVm
		{
			get { return PropertyValue<CRevPressureDropByCategoryVM>("pressureDropCategoriesVm"); }
		}
		//==========================================================================
		// Revit commands
		public RelayCommand addParamsButtonClickedCmd { get { return m_addParamsButtonClickedCmd; } set { m_addParamsButtonClickedCmd = value; } }
		/// <summary>
		/// All of these are assigned once in the constructor. The setters exist only so that
		/// assignment can go through the property.
		/// </summary>
		public RelayCommand removeParamsButtonClickedCmd { get { return m_removeParamsButtonClickedCmd; } set { m_removeParamsButtonClickedCmd = value; } }
		public RelayCommand changeUnitsButtonClickedCmd { get { return m_changeUnitsButtonClickedCmd; } set { m_changeUnitsButtonClickedCmd = value; } }
		public RelayCommand showContextualConfCmd { get { return m_showContextualConfCmd; } set { m_showContextualConfCmd = value; } }
		public RelayCommand editPressureDropCategoriesCommand { get { return m_editPressureDropCategoriesCommand; } set { m_editPressureDropCategoriesCommand = value; } }
		public RelayCommand removeSharedParamFileCmd { get { return m_removeSharedParamFileCmd; } set { m_removeSharedParamFileCmd = value; } }

		public virtual bool showDataFolderWarning
		{
			get { return PropertyValue<bool>("showDataFolderWarning"); }
			set { SetPropertyValue("showDataFolderWarning", value); }
		}
		/// <summary>
		/// Read by removeParamsClicked straight after it toggles confirmRemoveParams. Only a value
		/// of Yes at that moment lets the removal go ahead.
		/// </summary>
		public virtual MessageBoxResult warningResult
		{
			get { return PropertyValue<MessageBoxResult>("warningResult"); }
			set { SetPropertyValue("warningResult", value); }
		}
		/// <summary>
		/// Set to true and then back to false in removeParamsClicked, which sends two change
		/// notifications for this property to anything bound to it.
		/// </summary>
		public virtual bool confirmRemoveParams
		{
			get { return PropertyValue<bool>("confirmRemoveParams"); }
			set { SetPropertyValue("confirmRemoveParams", value); }
		}
		public virtual bool confirmDomesticWaterStandardChange
		{
			get { return PropertyValue<bool>("confirmDomesticWaterStandardChange"); }
			set { SetPropertyValue("confirmDomesticWaterStandardChange", value); }
		}
		public virtual bool confirmSewerStandardChange
		{
			get { return PropertyValue<bool>("confirmSewerStandardChange"); }
			set { SetPropertyValue("confirmSewerStandardChange", value); }
		}
		//--------------------------------------------------------------------------
		// Public functions
		public void fetchTabConfigOptions(CRevContextualTabConfig tabConf)
		{
			// Copies each command's IsActive flag into the tab configuration item that has the
			// same command Id. Commands with no such item are skipped, and the tab config keeps
			// its other values.
			foreach (CommandItemVM item in commandSelection.Commands)
			{
				CRevContextualItem tabItem = tabConf.itemByCommandId(item.Id);
				if (tabItem != null)
				{
					tabItem.enabled = item.IsActive;
				}
			}
		}

		/// <summary>
		/// Reverse of fetchTabConfigOptions: each command takes its IsActive from the matching tab
		/// item's enabled flag. Commands without a matching tab item keep their current state.
		/// </summary>
		public void setTabConfigOptions(CRevContextualTabConfig tabConf)
		{
			CommandItemVM cItem = null;
			foreach (CommandItemVM item in commandSelection.Commands)
			{
				cItem = item;
				CRevContextualItem tabItem = tabConf.itemByCommandId(item.Id);
				if (cItem != null && tabItem != null)
				{
					cItem.IsActive = tabItem.enabled;
				}
			}
		}

		/// <summary>
		/// Linear search that compares each entry's Id with the enum value cast to int. It returns
		/// the first match, or null when nothing matches. For example, cfId_IFC finds the entry
		/// whose Id equals (int)ConfFolderId.cfId_IFC.
		/// </summary>
		public CRevSelectConfigurationFolderVM getConfigFolderListItem(ConfFolderId id)
		{
			foreach (CRevSelectConfigurationFolderVM configFolderVM in this.configurationFolders)
			{
				if (configFolderVM.Id == (int)id)
					return configFolderVM;
			}

			return null;
		}

		public CRevSelectConfigurationFolderVM getContentFolderListItem(ContentFolderId id)
		{
			foreach (CRevSelectConfigurationFolderVM contentFolderVM in this.contentFolders)
			{
				if (contentFolderVM.Id == (int)id)
					return contentFolderVM;
			}

			return null;
		}

		/// <summary>
		/// Builds a fresh settings object with one item per ConfFolderId value, in enum declaration
		/// order. Each item records the entry's Id, its override flag and the current text of its
		/// project browse field.
		/// </summary>
		public CRevProjectFolderSettings projectFolderSettings()
		{
			CRevSelectConfigurationFolderVM itemVM = null;

			CRevProjectFolderSettings settings = new CRevProjectFolderSettings();
			itemVM = null;
			foreach (ConfFolderId id in Enum.GetValues(typeof(ConfFolderId)))
			{
				itemVM = this.getConfigFolderListItem(id);
				settings.items.Add(new CRevProjectFolderItem(itemVM.Id, itemVM.IsProjectOverride, itemVM.ProjectConfFileBrowser.TextField));
			}
			return settings;
		}

		public override void OnWindowLoaded()
		{
			base.OnWindowLoaded();
			// Moves to a newly created SimpleItemVM rather than to a list entry. When no entry
			// matches it, WPF leaves CurrentItem null, and the resulting CurrentChanged reaches
			// forceValidate with null, which does nothing.
			configurationFolders.MoveCurrentTo(new SimpleItemVM());
		}
		//--------------------------------------------------------------------------
		// Constructor
		public unsafe CRevOptionsVM(CMrvProjectSettings *prjSettings, CMrvAppSettings *appSettings, CRevBelviLixOptions revOptions, Autodesk.Revit.UI.UIApplication m_uiApplication)
		{
			// The order below matters. Each list must be stored before getConfigFolderListItem or
			// getContentFolderListItem can search it, and every browse property must be stored
			// before initBrowsingProperties and initSettings read it back through PropertyValue.
			m_prjSettings = prjSettings;
			m_appSettings = appSettings;
			m_revOptions = revOptions;
			this.m_uiApplication = m_uiApplication;

			// Only the tab configuration browser is constructed with this localized caption.
			// newSharedParamFile is constructed with an empty string instead.
			string defaultStr = CRevString.localStr(25008, "Browse..."); // "Browse..."
			// Until this line stores the list, every getConfigFolderListItem call below would
			// search a missing collection.
			SetPropertyValue("configurationFolders", createConfigurationFolderList());
			SetPropertyValue("ifcConfBrowse", getConfigFolderListItem(ConfFolderId.cfId_IFC).ConfFileBrowser);
			SetPropertyValue("pMapConfBrowse", getConfigFolderListItem(ConfFolderId.cfId_PMAP).ConfFileBrowser);
			SetPropertyValue("pMergeConfBrowse", getConfigFolderListItem(ConfFolderId.cfId_PMERGE).ConfFileBrowser);
			SetPropertyValue("batchConfBrowse", getConfigFolderListItem(ConfFolderId.cfId_BATCH).ConfFileBrowser);
			SetPropertyValue("datasetFolderBrowse", getConfigFolderListItem(ConfFolderId.cfId_ROOM_DATASTORE).ConfFileBrowser);
			SetPropertyValue("cableLayoutConfBrowse", getConfigFolderListItem(ConfFolderId.cfId_CABLE_LAYOUT).ConfFileBrowser);

			SetPropertyValue("ifcConfProjectBrowse", getConfigFolderListItem(ConfFolderId.cfId_IFC).ProjectConfFileBrowser);
			SetPropertyValue("pMapConfProjectBrowse", getConfigFolderListItem(ConfFolderId.cfId_PMAP).ProjectConfFileBrowser);
			SetPropertyValue("pMergeConfProjectBrowse", getConfigFolderListItem(ConfFolderId.cfId_PMERGE).ProjectConfFileBrowser);
			SetPropertyValue("batchConfProjectBrowse", getConfigFolderListItem(ConfFolderId.cfId_BATCH).ProjectConfFileBrowser);
			SetPropertyValue("datasetFolderProjectBrowse", getConfigFolderListItem(ConfFolderId.cfId_ROOM_DATASTORE).ProjectConfFileBrowser);
			SetPropertyValue("cableLayoutConfProjectBrowse", getConfigFolderListItem(ConfFolderId.cfId_CABLE_LAYOUT).ProjectConfFileBrowser);

			// The content list must be stored first, for the same reason as configurationFolders
			// above.
			SetPropertyValue("contentFolders", createContentFolderList());
			SetPropertyValue("localDbFolderBrowse", getContentFolderListItem(ContentFolderId.LocalDbFolder).ConfFileBrowser);
			SetPropertyValue("dataFolderBrowse", getContentFolderListItem(ContentFolderId.DataFolder).ConfFileBrowser);
			SetPropertyValue("symbolFolderBrowse", getContentFolderListItem(ContentFolderId.SymbolFolder).ConfFileBrowser);
			SetPropertyValue("projectSymbolFolderBrowse", getContentFolderListItem(ContentFolderId.SymbolFolder).ProjectConfFileBrowser);
			SetPropertyValue("userSymbolFolderBrowse", getContentFolderListItem(ContentFolderId.UserSymbolFolder).ConfFileBrowser);
			// Contexual tab file
			SetPropertyValue("tabConfBrowse", new CRevBrowseEditAndButtonVM(defaultStr));

			SetPropertyValue("sharedParameterFiles", createSharedParamFileList());
			SetPropertyValue("newSharedParamFile", new CRevBrowseEditAndButtonVM(String.Empty));
			newSharedParamFile.BrowseAccepted += new EventHandler(onNewSharedParamFile);

			// Dotnet UI
			initCommandSelection();
			// Runs before initSettings, so the browse fields are already editable when their paths
			// are filled in.
			initBrowsingProperties();
			initSettings();
			// Hooked only after initSettings, so filling the lists and initial selections does not
			// trigger revalidation.
			configurationFolders.CurrentChanged += OnCurrentConfigurationChanged;
			contentFolders.CurrentChanged += OnCurrentContentsChanged;

			// Shared Parameters
			addParamsButtonClickedCmd = new RelayCommand(new Action<object>(addParamsClicked));
			removeParamsButtonClickedCmd = new RelayCommand(new Action<object>(removeParamsClicked));
			// Hooked after initSettings as well, so the initial standard selections do not go
			// through the changing handlers.
			domesticWaterStandards.CurrentChanging += ondomesticWaterStandardChanging;
			sewerStandards.CurrentChanging += onsewerStandardChanging;

			changeUnitsButtonClickedCmd = new RelayCommand(new Action<object>(changeUnitsButtonClicked));

			// This command is handled outside the ViewModel so actions will be different for different host programs.
			showContextualConfCmd = new RelayCommand(new Action<object>(contextualConfExec), new Predicate<object>(canContextualConfExec));
			editPressureDropCategoriesCommand = new RelayCommand(new Action<object>(editPressureDropCategoriesCmd));
			removeSharedParamFileCmd = new RelayCommand(new Action<object>(removeSharedParamFileExec));
		}
		//--------------------------------------------------------------------------
		// Revit commands
		protected void addParamsClicked(object obj)
		{
			// Passed straight to the options object. This method shows no confirmation of its own.
			m_revOptions.addSharedParameters();
		}


		protected void removeParamsClicked(object buttonObj)
		{
			// Toggling the flag sends two change notifications. The removal then depends only on
			// whether warningResult reads Yes once the toggle is done.
			confirmRemoveParams = true;
			confirmRemoveParams = false;
			if (warningResult == MessageBoxResult.Yes)
			{
				m_revOptions.removeSharedParameters();
			}
		}

		protected void changeUnitsButtonClicked(object buttonObj)
		{
			// Revit runs a posted command after the current API call hands control back. The
			// Project Units command therefore opens after this handler has returned, not inside
			// it.
			m_uiApplication.PostCommand(Autodesk.Revit.UI.RevitCommandId.LookupPostableCommandId(Autodesk.Revit.UI.PostableCommand.ProjectUnits));
		}

		protected void contextualConfExec(object dmy)
		{
			// Marks the currently active commands as selected before the dialog opens.
			// DialogResult is read right after IsOpen is set, and selected items are activated
			// only when the result equals DMR_OK.
			commandSelection.SelectActiveItems();
			commandSelection.IsOpen = true;
			if (commandSelection.DialogResult == (int)CRevDialogModelResult.DMR_OK)
			{
				commandSelection.ActivateSelectedItems();
			}
		}

		protected bool canContextualConfExec(object dmy)
		{
			return (BelviLixforRevit.instance.ribbonLayout.contextualPanel != null);
		}

		//======================================================================
		// Pressure drop categories
		protected bool filterPressureDropCategory(object obj)
		{
			SimpleItemVM discipline = null;
			// Filter predicate for the category list: a row is kept only when its GroupId equals
			// the Id of the current discipline. With no current discipline every row is rejected,
			// so the list shows empty.
			CRevInputFieldWithUnitVM row = (CRevInputFieldWithUnitVM)obj;
			discipline = this.pressureDropCategoriesVm.Disciplines.CurrentItem as SimpleItemVM;
			if (discipline != null && row.GroupId == discipline.Id)
			{
				return true;
			}

			return false;
		}

		protected bool arePressureDropCategoriesValid()
		{
			// Returns false at the first invalid row. An empty category list counts as valid.
			foreach (CRevInputFieldWithUnitVM value in this.pressureDropCategoriesVm.CategoryList)
			{
				if (!value.IsValueValid)
					return false;
			}

			return true;
		}
		//--------------------------------------------------------------------------
		// Private functions
		private unsafe void initSettings()
		{
			// Initialize list of available online databases/market areas
			initMaList();
			// Fills the standard lists before any flag or path is read. The circulation-standard
			// logic reads the current selections of these lists.
			initCalculationStandards();

			// Each checkbox is read through MC_APPSETTINGS_LE with a different argument. The
			// values are stored as they are, with no further checks.
			hideEmptySystems = Module1.MC_APPSETTINGS_LE(m_appSettings, 1);
			useElectrical = Module1.MC_APPSETTINGS_LE(m_appSettings, 8);
			usePiping = Module1.MC_APPSETTINGS_LE(m_appSettings, 4);
			useVentilation = Module1.MC_APPSETTINGS_LE(m_appSettings, 2);
			useSupportAndHanger = Module1.MC_APPSETTINGS_LE(m_appSettings, 32);
			useSchematic = Module1.MC_APPSETTINGS_LE(m_appSettings, 64);
			localDbAsDefault = Module1.MC_APPSETTINGS_LE(m_appSettings, 16);
			useCloud = Module1.MC_APPSETTINGS_LE(m_appSettings, 256);

			// Does user want to use create similar to placements?
			overrideCreateSimilar = Module1.MC_APPSETTINGS_FR(m_appSettings, 1);
			overrideDrawSegment = Module1.MC_APPSETTINGS_FR(m_appSettings, 2);
			// Each native string is converted with toWideChars and copied into a new managed
			// string, which becomes the browse field's text.
			ifcConfBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_IFCFILE(m_appSettings)));
			pMergeConfBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_MERGEFILE(m_appSettings)));
			batchConfBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_BATCHFILE(m_appSettings)));
			pMapConfBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_PMAPFILE(m_appSettings)));
			datasetFolderBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_ROOM_DATASTORE(m_appSettings)));
			cableLayoutConfBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_CABLE_LAYOUT(m_appSettings)));

			initProjectFolderSettings();

			tabConfBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_TABFILE(m_appSettings)));
			initLanguageList();
			initPressureDropCategories();
			initServersList();


			localDbFolderBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_LOCALDBFOLDER(m_appSettings)));
			dataFolderBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_DATAFOLDER(m_appSettings)));
			symbolFolderBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_SYMBOLS(m_appSettings)));
			// The only path here read from the project settings pointer. All the other paths come
			// from the application settings.
			projectSymbolFolderBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_PROJECTFOLDER(m_prjSettings)));
			userSymbolFolderBrowse.TextField = new string(Module1.toWideChars(Module1.MC_CONFIG_RESOURCEFOLDER(m_appSettings)));

			// Runs last, and reads the active Revit document's unit settings through
			// getUIExampleValue and getSupportedUnits.
			initUnitsList();
		}

		private void initUnitsList()
		{
			SimpleItemVM item;
			string valueStr;
			List<SimpleItemVM> hvacItems = new List<SimpleItemVM>();
			List<SimpleItemVM> pipingItems = new List<SimpleItemVM>();

			// Five rows are built in the same way: a localized label, an example value formatted
			// in the document's unit, and Text3 listing the supported units. Air flow and HVAC
			// pressure go into hvacUnits. Flow, piping pressure and HVAC power go into
			// pipingUnits.
			valueStr = "";
			getUIExampleValue(SpecTypeId.AirFlow, ref valueStr);
			item = new SimpleItemVM(CRevString.localStr(65102, "Air flow"), valueStr);
			string supportedUnitsStr = "";
			string tmp = CRevString.localStr(65110, "Supported units: ");
			getSupportedUnits(SpecTypeId.AirFlow, ref supportedUnitsStr);
			// The localized prefix, a space and the comma-separated unit labels make up the
			// supported-units line.
			item.Text3 = tmp + " " + supportedUnitsStr;
			hvacItems.Add(item);

			valueStr = "";
			getUIExampleValue(SpecTypeId.HvacPressure, ref valueStr);
			item = new SimpleItemVM(CRevString.localStr(65104, "Pressure"), valueStr);
			supportedUnitsStr = "";
			getSupportedUnits(SpecTypeId.HvacPressure, ref supportedUnitsStr);
			item.Text3 = tmp + " " + supportedUnitsStr;
			hvacItems.Add(item);

			valueStr = "";
			getUIExampleValue(SpecTypeId.Flow, ref valueStr);
			item = new SimpleItemVM(CRevString.localStr(65106, "Flow"), valueStr);
			supportedUnitsStr = "";
			getSupportedUnits(SpecTypeId.Flow, ref supportedUnitsStr);
			item.Text3 = tmp + " " + supportedUnitsStr;
			pipingItems.Add(item);

			valueStr = "";
			getUIExampleValue(SpecTypeId.PipingPressure, ref valueStr);
			item = new SimpleItemVM(CRevString.localStr(65104, "Pressure"), valueStr);
			supportedUnitsStr = "";
			getSupportedUnits(SpecTypeId.PipingPressure, ref supportedUnitsStr);
			item.Text3 = tmp + " " + supportedUnitsStr;
			pipingItems.Add(item);

			valueStr = "";
			getUIExampleValue(SpecTypeId.HvacPower, ref valueStr);
			item = new SimpleItemVM(CRevString.localStr(65108, "Power (HVAC)"), valueStr);
			supportedUnitsStr = "";
			getSupportedUnits(SpecTypeId.HvacPower, ref supportedUnitsStr);
			item.Text3 = tmp + " " + supportedUnitsStr;
			pipingItems.Add(item);

			SetPropertyValue("hvacUnits", hvacItems);
			SetPropertyValue("pipingUnits", pipingItems);
		}

		private void getUIExampleValue(ForgeTypeId spec, ref string valueStr)
		{
			CRevUnit testUnit = null;
			double factor;

			// Formats a fixed sample value using the document's decimal count for this spec. It
			// truncates rather than rounds. With 4 decimals the factor is 10000,
			// Truncate(12345678.9…) gives 12345678, and dividing back and formatting with F4 gives
			// 1234.5678, where rounding would give 1234.5679. With 0 decimals the result is 1234.
			double testValue = 1234.567890123456;
			double correctValue;
			String cFormat;
			string tmpUnit = null;

			// Reads units from the active UI document, so this method depends on a document being
			// open.
			testUnit = new CRevUnit(spec, m_uiApplication.ActiveUIDocument.Document.GetUnits());

			factor = System.Math.Pow(10, testUnit.decimalCount);
			correctValue = System.Math.Truncate(factor * testValue) / factor;
			cFormat = "F" + testUnit.decimalCount;
			valueStr = correctValue.ToString(cFormat);
			tmpUnit = "";
			// The unit label is appended after a space only when getUnitLabel reports success.
			// Otherwise the value is shown with no unit.
			if (CRevUnitUtils.getUnitLabel(testUnit.uiUnit, ref tmpUnit))
			{
				valueStr += " " + tmpUnit;
			}
		}

		private void getSupportedUnits(ForgeTypeId spec, ref string valueStr)
		{
			// Appends to the string it is given rather than resetting it, so callers pass an empty
			// string.
			bool firstTime = true;
			string unitStr = null;
			ForgeTypeId unit = null;
			List<ForgeTypeId> unitsList = null;
			CRevUnit testUnit = null;

			testUnit = new CRevUnit(spec, m_uiApplication.ActiveUIDocument.Document.GetUnits());
			// Units that return no label are skipped. firstTime ensures a separator is placed only
			// between labels that were actually written. For example, labels A, then none, then B
			// give "A, B".
			unitsList = CRevUnit.supportedUnitsList(spec);
			firstTime = true;
			foreach (ForgeTypeId supportedUnit in unitsList)
			{
				unit = supportedUnit;
				unitStr = "";
				if (CRevUnitUtils.getUnitLabel(unit, ref unitStr))
				{
					if (!firstTime)
					{
						valueStr += ", ";
					}

					valueStr += unitStr;
					firstTime = false;
				}
			}
		}

		void initProjectFolderProperty(ConfFolderId id, CRevProjectFolderSettings folderSettings)
		{
			CRevSelectConfigurationFolderVM itemVM = null;
			CRevProjectFolderItem folderItemVM = null;

			string folder = null;
			// The lookup in folderSettings may return null, and that case is treated the same as
			// an entry without an override.
			folderItemVM = folderSettings.itemById(id);
			itemVM = this.getConfigFolderListItem(id);
			// The project override is applied only when the stored item is marked as an override
			// and also has a non-empty folder. Otherwise the entry is set to no override, and its
			// project text field is left unchanged.
			if (folderItemVM != null && folderItemVM.isProjectOverride)
			{
				folder = folderItemVM.folder;
				if (!string.IsNullOrEmpty(folder))
				{
					itemVM.ProjectConfFileBrowser.TextField = folder;
					itemVM.IsProjectOverride = true;
					return;
				}
			}

			itemVM.IsProjectOverride = false;
		}


		//	/*!
		//	 * \brief Updates Circulation standard used list to match disinfection settings.
		//	 *
		//	 * Circulation standard must be from same standard as Domestic water standard when disinfection is enabled.
		//	 *
		//	 * \param domWaterStandard Selecter domestic water standard
		//	 */
		private void updateDWCirculationStandard(int domWaterStandard)
		{
			IEnumerator enumerator = null;
			SimpleItemVM newItem = null;

			// Swiss requires the Swiss circulation standard, and EN806 requires DIN1988. Both
			// cases then disable the circulation list, while any other domestic water standard
			// enables it.
			bool swiss = (domWaterStandard == (int)CRevDomesticWaterStd.DomesticWaterStandardID_Swiss);
			if (swiss || domWaterStandard == (int)CRevDomesticWaterStd.DomesticWaterStandardID_EN806)
			{
				mrvCirculationWaterStd.CirculationWaterStandardId requiredCs;
				if (swiss)
				{
					requiredCs = mrvCirculationWaterStd.CirculationWaterStandardId.CirculationWaterStandardId_Swiss;
				}
				else
				{
					requiredCs = mrvCirculationWaterStd.CirculationWaterStandardId.CirculationWaterStandardId_DIN1988;
				}

				// Reads Role from the current circulation selection, so a circulation standard
				// must already be selected. If no list item has the required role, the selection
				// stays unchanged and the list is still disabled.
				if (this.selectedCirculationStandard.Role != (int)requiredCs)
				{
					enumerator = ((IEnumerable)this.circulationStandards).GetEnumerator();
					while (enumerator.MoveNext())
					{
						newItem = (SimpleItemVM)enumerator.Current;
						if (newItem.Role == (int)requiredCs)
						{
							this.selectedCirculationStandard = newItem;
							break;
						}
					}
				}

				this.circStandardsEnabled = false;
			}
			else
			{
				this.circStandardsEnabled = true;
			}
		}

		private void initBrowsingProperties()
		{
			// Set "Settings > Standards configurations > ..."
			ifcConfBrowse.TextFieldReadOnly = false;
			ifcConfProjectBrowse.TextFieldReadOnly = false;
			pMapConfBrowse.TextFieldReadOnly = false;
			pMapConfProjectBrowse.TextFieldReadOnly = false;
			pMergeConfBrowse.TextFieldReadOnly = false;
			pMergeConfProjectBrowse.TextFieldReadOnly = false;
			batchConfBrowse.TextFieldReadOnly = false;
			batchConfProjectBrowse.TextFieldReadOnly = false;
			cableLayoutConfBrowse.TextFieldReadOnly = false;
			cableLayoutConfProjectBrowse.TextFieldReadOnly = false;

			// Set default paths
			localDbFolderBrowse.TextFieldReadOnly = false;
			dataFolderBrowse.TextFieldReadOnly = false;
			symbolFolderBrowse.TextFieldReadOnly = false;
			projectSymbolFolderBrowse.TextFieldReadOnly = false;
			userSymbolFolderBrowse.TextFieldReadOnly = false;
			datasetFolderBrowse.TextFieldReadOnly = false;
			datasetFolderProjectBrowse.TextFieldReadOnly = false;
		}

		private bool checkFolder(string val, ref string err)
		{
			// Fails on an empty string and on any path that the existence check with a timeout
			// argument of 5000 does not confirm as a folder. In either case err receives the
			// localized message.
			if (!string.IsNullOrEmpty(val) && CRevUtil.PathExistsWithTimeout(val, 5000, BrowsePathType.bt_Folder))
			{
				return true;
			}

			err = CRevString.localStr(32562, "Directory doesn't exist.");
			return false;
		}

		private bool checkFile(string val, ref string err)
		{
			// Also requires a dot anywhere in the string before checking that the file exists. A
			// path with no dot fails even if the file exists.
			if (!string.IsNullOrEmpty(val) && val.Contains(".") && CRevUtil.PathExistsWithTimeout(val, 5000, BrowsePathType.bt_File))
			{
				return true;
			}

			err = CRevString.localStr(33570, "File doesn't exist.");
			return false;
		}

		private bool refreshValidation(string val, ref string err)
		{
			// Accepts every value. forceValidate uses it for the first, always-passing validation
			// round.
			return true;
		}
		private void forceValidate(CRevSelectConfigurationFolderVM selConfigFolderVM)
		{
			CRevBrowseEditAndButtonVM.ValidationDelegate origValidation = null;
			if (selConfigFolderVM != null)
			{
				// Swaps in the always-true validator on both browse fields and forces validation,
				// so the first pass succeeds. The original delegate is then restored and
				// validation is forced again, so the shown state comes from the real rules.
				CRevBrowseEditAndButtonVM.ValidationDelegate refreshValidationDelegate = new CRevBrowseEditAndButtonVM.ValidationDelegate(refreshValidation);

				origValidation = selConfigFolderVM.ConfFileBrowser.ValueValidation;
				selConfigFolderVM.ConfFileBrowser.ValueValidation = refreshValidationDelegate;
				selConfigFolderVM.ProjectConfFileBrowser.ValueValidation = refreshValidationDelegate;

				selConfigFolderVM.ConfFileBrowser.ForceValidation();
				selConfigFolderVM.ProjectConfFileBrowser.ForceValidation();

				// Both fields get back the delegate that ConfFileBrowser had.
				// ProjectConfFileBrowser's own earlier delegate was not saved.
				selConfigFolderVM.ConfFileBrowser.ValueValidation = origValidation;
				selConfigFolderVM.ProjectConfFileBrowser.ValueValidation = origValidation;

				selConfigFolderVM.ConfFileBrowser.ForceValidation();
				selConfigFolderVM.ProjectConfFileBrowser.ForceValidation();

			}
		}

		private void OnCurrentConfigurationChanged(object sender, EventArgs event_args)
		{
			CRevSelectConfigurationFolderVM selConfigFolderVM = null;
			// Selected config folder has changed so we need to relink browse refresh callbacks
			selConfigFolderVM = (CRevSelectConfigurationFolderVM)this.configurationFolders.CurrentItem;
			forceValidate(selConfigFolderVM);
		}

		private void OnCurrentContentsChanged(object sender, EventArgs event_args)
		{
			CRevSelectConfigurationFolderVM selConfigFolderVM = null;
			// Selected config folder has changed so we need to relink browse refresh callbacks
			selConfigFolderVM = (CRevSelectConfigurationFolderVM)this.contentFolders.CurrentItem;
			forceValidate(selConfigFolderVM);
		}
	}
}
