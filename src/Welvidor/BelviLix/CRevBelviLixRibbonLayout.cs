/*
 * Builds a Revit add-in's ribbon, handles its startup, shutdown and document events, and provides
 * the base class that runs each of its external commands. On startup the application class creates
 * its native helpers and a CRevBelviLixRibbonLayout. That layout copies panel templates from a
 * factory, then creates one common tab plus the product tabs that the rights checks allow; shared
 * command buttons are added only after Revit raises ApplicationInitialized. Saving stamps the
 * add-in version into project information. CExtBaseCommand.Execute fills the document fields,
 * checks the demands read from attributes and calls Run, which calls the subclass's
 * performCommandTasks; CExtAssemblyLoader resolves missing assemblies from the add-in's own
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

using WelvidorUtils.CPPWrapper;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Command.Batch;
using Welvidor.BelviLix.Command.CommandTargets;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Market;
using Welvidor.RevitAPI.Communication;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    #pragma warning disable 1591

	/// <summary>
	/// Class used for BelviLix ribbon layout.
	/// </summary>
	public partial class CRevBelviLixRibbonLayout
	{
		/// <summary>
		/// Raised only by changeTheme, with empty arguments; subscribers get no detail about the
		/// new theme.
		/// </summary>
		public event EventHandler themeChanged;

		/// <summary>
		/// The five common panels are assigned on every call to create. onApplicationInitialized
		/// adds its buttons to commonProjectPanel and skips every type while that panel is still
		/// null.
		/// </summary>
		public CRevRibbonPanel commonProjectPanel	{ get; set; }
		public CRevRibbonPanel commonCreatePanel	{ get; set; }
		public CRevRibbonPanel clashPanel			{ get; set; }
		public CRevRibbonPanel commonExpImpPanel	{ get; set; }
		public CRevRibbonPanel commonGenPanel		{ get; set; }

		/// <summary>
		/// These stay null unless showBelviLixTab grants the matching right. The ventilation,
		/// piping and electrical tabs build their general and modelling panels from the same two
		/// templates, so each tab gets its own panel object from a shared template.
		/// </summary>
		public CRevRibbonPanel	generalVentPanel		{ get; set; }
		public CRevRibbonPanel	modellingVentPanel		{ get; set; }
		public CRevRibbonPanel	toolsVentSystemPanel	{ get; set; }
		public CRevRibbonPanel	toolsVentPanel			{ get; set; }
		public CRevRibbonPanel	generalPipePanel		{ get; set; }
		public CRevRibbonPanel	modellingPipePanel		{ get; set; }
		public CRevRibbonPanel	toolsPipeSystemPanel	{ get; set; }
		public CRevRibbonPanel	toolsPipePanel			{ get; set; }
		public CRevRibbonPanel	generalElecPanel		{ get; set; }
		public CRevRibbonPanel	modellingElecPanel		{ get; set; }
		public CRevRibbonPanel	toolsElecPanel			{ get; set; }
		public CRevRibbonPanel	elecCalcPanel			{ get; set; }
		public CRevRibbonPanel	circuitPanel			{ get; set; }
		public CRevRibbonPanel	generalSchematicPanel	{ get; set; }
		public CRevRibbonPanel	createSchematicPanel	{ get; set; }
		public CRevRibbonPanel	toolsSchematicPanel		{ get; set; }
		public CRevRibbonPanel	editSchematicPanel		{ get; set; }
		public CRevRibbonPanel	linkSchematicPanel		{ get; set; }
		public CRevRibbonPanel	schematicElecPanel		{ get; set; }
		public CRevRibbonPanel	utilityPanel			{ get; set; }
		public CRevRibbonPanel	developerPanel			{ get; set; }
		/// <summary>
		/// Placed on Revit's Modify tab. Its enable state is reapplied from the saved tab
		/// configuration when it is created and again each time it becomes visible.
		/// </summary>
		public CRevRibbonPanel	contextualPanel			{ get; set; }

		/// <summary>
		/// Only stores the arguments and copies the templates through init; nothing appears on the
		/// ribbon until create is called.
		/// </summary>
		public CRevBelviLixRibbonLayout(UIControlledApplication application, CRevBelviLixRibbonPanelTemplateFactory rptf)
		{
			m_application		= application;
			m_templateFactory	= rptf;
			init();
		}

		/// <summary>
		/// Builds the ribbon. The common tab is always created. The ventilation, piping,
		/// electrical, schematics and developer tabs are each created only when showBelviLixTab
		/// allows that product right. Panels for tabs that are not shown stay null, so callers must
		/// check them before use.
		/// </summary>
		public void create()
		{
// One string serves both to create the tab and as the tab argument for each panel below, so the
// panels land on the tab that was just created.
String belviLixRibbonTab = CRevString.localStr(21470, "BelviLix Common");
m_application.CreateRibbonTab(belviLixRibbonTab);
this.commonProjectPanel = CRevRibbonPanel.create(this.m_commonProjectTemplate, m_application, belviLixRibbonTab);
// Each panel gets its folding layout right after it is created, before the next panel is added to
// the same tab.
commonProjectPanel.applyFoldingLayout();
this.commonCreatePanel = CRevRibbonPanel.create(this.m_commonCreateTemplate, m_application, belviLixRibbonTab);
commonCreatePanel.applyFoldingLayout();
this.clashPanel = CRevRibbonPanel.create(this.m_clashTemplate, m_application, belviLixRibbonTab);
clashPanel.applyFoldingLayout();
this.commonExpImpPanel = CRevRibbonPanel.create(this.m_commonExpImpTemplate, m_application, belviLixRibbonTab);
commonExpImpPanel.applyFoldingLayout();
this.commonGenPanel = CRevRibbonPanel.create(this.m_commonGenTemplate, m_application, belviLixRibbonTab);
commonGenPanel.applyFoldingLayout();

// Each product tab has its own independent check. With no rights granted, only the common tab and
// the contextual panel are built.
if (CRevBelviLixRibbonUtils.showBelviLixTab(CRevApplication.BelviLixProductRights.VENTILATION))
{
belviLixRibbonTab = CRevString.localStr(21094, "BelviLix Ventilation");
m_application.CreateRibbonTab(belviLixRibbonTab);
// m_genTemplate and m_modellingCoordinationTemplate are also used by the piping and electrical
// tabs, so those three tabs begin with the same two panels.
this.generalVentPanel = CRevRibbonPanel.create(this.m_genTemplate, m_application, belviLixRibbonTab);
generalVentPanel.applyFoldingLayout();
this.modellingVentPanel = CRevRibbonPanel.create(this.m_modellingCoordinationTemplate, m_application, belviLixRibbonTab);
modellingVentPanel.applyFoldingLayout();
this.toolsVentSystemPanel = CRevRibbonPanel.create(this.m_ventSystemTemplate, m_application, belviLixRibbonTab);
toolsVentSystemPanel.applyFoldingLayout();
this.toolsVentPanel = CRevRibbonPanel.create(this.m_ventTemplate, m_application, belviLixRibbonTab);
toolsVentPanel.applyFoldingLayout();
}

if (CRevBelviLixRibbonUtils.showBelviLixTab(CRevApplication.BelviLixProductRights.PIPING))
{
belviLixRibbonTab = CRevString.localStr(21226, "BelviLix Piping");
m_application.CreateRibbonTab(belviLixRibbonTab);
this.generalPipePanel = CRevRibbonPanel.create(this.m_genTemplate, m_application, belviLixRibbonTab);
generalPipePanel.applyFoldingLayout();
this.modellingPipePanel = CRevRibbonPanel.create(this.m_modellingCoordinationTemplate, m_application, belviLixRibbonTab);
modellingPipePanel.applyFoldingLayout();
this.toolsPipeSystemPanel = CRevRibbonPanel.create(this.m_pipeSystemTemplate, m_application, belviLixRibbonTab);
toolsPipeSystemPanel.applyFoldingLayout();
this.toolsPipePanel = CRevRibbonPanel.create(this.m_pipeTemplate, m_application, belviLixRibbonTab);
toolsPipePanel.applyFoldingLayout();
}

if (CRevBelviLixRibbonUtils.showBelviLixTab(CRevApplication.BelviLixProductRights.ELECTRICAL))
{
belviLixRibbonTab = CRevString.localStr(21266, "BelviLix Electrical");
m_application.CreateRibbonTab(belviLixRibbonTab);
this.generalElecPanel = CRevRibbonPanel.create(this.m_genTemplate, m_application, belviLixRibbonTab);
generalElecPanel.applyFoldingLayout();
this.modellingElecPanel = CRevRibbonPanel.create(this.m_modellingCoordinationTemplate, m_application, belviLixRibbonTab);
modellingElecPanel.applyFoldingLayout();
this.toolsElecPanel = CRevRibbonPanel.create(this.m_eTemplate, m_application, belviLixRibbonTab);
toolsElecPanel.applyFoldingLayout();
this.elecCalcPanel = CRevRibbonPanel.create(this.m_eCalcTemplate, m_application, belviLixRibbonTab);
elecCalcPanel.applyFoldingLayout();
this.circuitPanel = CRevRibbonPanel.create(this.m_circuitTemplate, m_application, belviLixRibbonTab);
circuitPanel.applyFoldingLayout();
}

if (CRevBelviLixRibbonUtils.showBelviLixTab(CRevApplication.BelviLixProductRights.SCHEMATICS))
{
belviLixRibbonTab = CRevString.localStr(21602, "BelviLix Schematics");
m_application.CreateRibbonTab(belviLixRibbonTab);
this.generalSchematicPanel = CRevRibbonPanel.create(this.m_schematicGenTemplate, m_application, belviLixRibbonTab);
generalSchematicPanel.applyFoldingLayout();
this.createSchematicPanel = CRevRibbonPanel.create(this.m_schematicCreateTemplate, m_application, belviLixRibbonTab);
createSchematicPanel.applyFoldingLayout();
this.toolsSchematicPanel = CRevRibbonPanel.create(this.m_schematicToolTemplate, m_application, belviLixRibbonTab);
toolsSchematicPanel.applyFoldingLayout();
this.editSchematicPanel = CRevRibbonPanel.create(this.m_schematicEditTemplate, m_application, belviLixRibbonTab);
editSchematicPanel.applyFoldingLayout();
this.linkSchematicPanel = CRevRibbonPanel.create(this.m_schematicLinkTemplate, m_application, belviLixRibbonTab);
linkSchematicPanel.applyFoldingLayout();
this.schematicElecPanel = CRevRibbonPanel.create(this.m_schematicETemplate, m_application, belviLixRibbonTab);
schematicElecPanel.applyFoldingLayout();
}

// The developer tab holds only the utility panel.
if (CRevBelviLixRibbonUtils.showBelviLixTab(CRevApplication.BelviLixProductRights.DEVELOPER))
{
belviLixRibbonTab = CRevString.localStr(21472, "BelviLix Developer");
m_application.CreateRibbonTab(belviLixRibbonTab);
this.utilityPanel = CRevRibbonPanel.create(this.m_utilityTemplate, m_application, belviLixRibbonTab);
utilityPanel.applyFoldingLayout();
}

// The contextual panel goes under the built-in Modify tab, not a BelviLix tab, and may come back
// null, so it is only set up when it was created.
contextualPanel = CRevRibbonPanel.create(m_contextTemplate, m_application, "Modify");
if (contextualPanel != null)
{
contextualPanel.isContextual = true;
// Applies the saved state once now; the handler subscribed on the next line reapplies it whenever
// the panel shows again.
refreshContextualTab();
contextualPanel.visibleChanged += new EventHandler(contextualPanelVisibleChanged);
				}
		}

		/// <summary>
		/// Only subscribes; the buttons are added later by onApplicationInitialized. create must
		/// run before that event fires, because with commonProjectPanel still null no button is
		/// added.
		/// </summary>
		public void addSharedCommandsWhenInitialized()
		{
			m_application.ControlledApplication.ApplicationInitialized += new EventHandler<ApplicationInitializedEventArgs>(onApplicationInitialized);
		}

		/// <summary>
		/// contextualPanel must already exist, since it is dereferenced without a check.
		/// </summary>
		public void refreshContextualTab()
		{
			CRevContextualTabConfig tabConfig;
			tabConfig = null;

			// When readTabConfig fills tabConfig and returns true, each contextual command is
			// enabled as tabConfig.isItemEnabled tells. When it returns false, the panel keeps its
			// current state.
			if (CRevBelviLixRibbonUtils.readTabConfig(ref tabConfig))
			{
				contextualPanel.resetCommandItemsEnabled(tabConfig.isItemEnabled);
			}
		}

		/// <summary>
		/// Raises the event synchronously on the caller's thread; with no subscriber the
		/// null-conditional call does nothing.
		/// </summary>
		public void changeTheme()
		{
			themeChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Enables each command of the piping tools panel as isItemEnabled tells, when the piping tab
		/// is shown.
		/// </summary>
		public void refreshPipingToolsTab(Func<int, bool> isItemEnabled)
		{
			toolsPipePanel?.resetCommandItemsEnabled(isItemEnabled);
		}

		/// <summary>
		/// Adds the commands shared with Welvidor's other add-ins to the common project panel, each
		/// once: a button named by the shared id that another add-in already added is left alone.
		/// </summary>
		private void onApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
		{
			// Unsubscribes first so the handler runs only once. A new delegate for the same
			// instance and method removes the earlier one, because delegates compare by target and
			// method.
			m_application.ControlledApplication.ApplicationInitialized -= new EventHandler<ApplicationInitializedEventArgs>(onApplicationInitialized);
			Type[] types;
			try
			{
				// Scans only the add-in's own assembly for command types.
				types = typeof(CRevBelviLixRibbonLayout).Assembly.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException e)
			{
				// A type that can't load here (a view without its UI framework) holds no command.
				types = e.Types.Where(t => t != null).ToArray();
			}
			foreach (Type type in types)
			{
				// Passing false reads only the attribute declared on the type itself, so a
				// subclass of a shared command needs its own attribute.
				object[] shared = type.GetCustomAttributes(typeof(global::BelviLix.Interoperations.Commands.SharedCommandAttribute), false);
				// The panel check sits inside the loop, so when the common project panel was never
				// created, every type is skipped.
				if (shared.Length == 0 || commonProjectPanel == null)
				{
					continue;
				}
				// Only the first attribute is read. Its id, as text, becomes both the button's
				// name and the key for the duplicate check.
				string id = ((global::BelviLix.Interoperations.Commands.SharedCommandAttribute)shared[0]).id.ToString();
				// A button with this name already on the panel makes the type be skipped, whoever
				// added it, so each id appears at most once.
				if (commonProjectPanel.panel.GetItems().Any(item => item.Name == id))
				{
					continue;
				}
				// The button text drops the first four characters of the type name and inserts a
				// space wherever a lowercase letter is followed by an uppercase one. For example,
				// CExtSharedTool gives "SharedTool" and then "Shared Tool". The type name must
				// have at least four characters.
				string text = System.Text.RegularExpressions.Regex.Replace(type.Name.Substring(4), "(?<=[a-z])(?=[A-Z])", " ");
				// The button runs type.FullName from the assembly file that the type was loaded
				// from.
				commonProjectPanel.panel.AddItem(new PushButtonData(id, text, type.Assembly.Location, type.FullName));
			}
		}

		/// <summary>
		/// A contextual panel that comes into view takes the saved enable state again.
		/// </summary>
		private void contextualPanelVisibleChanged(object sender, EventArgs args)
		{
			if (contextualPanel.visible)
			{
				refreshContextualTab();
			}
		}

		/// <summary>
		/// Called only from the constructor, so every template field is set before create reads it.
		/// </summary>
		private void init()
		{
			m_commonProjectTemplate				= m_templateFactory.commonProjectPanelTemplate;
			m_commonCreateTemplate				= m_templateFactory.commonCreatePanelTemplate;
			m_clashTemplate						= m_templateFactory.clashPanelTemplate;
			m_commonExpImpTemplate				= m_templateFactory.commonExportImportPanelTemplate;
			m_commonGenTemplate					= m_templateFactory.commonToolsPanelTemplate;
			// These two templates feed the ventilation, piping and electrical tabs.
			m_genTemplate						= m_templateFactory.generalPanelTemplate;
			m_modellingCoordinationTemplate		= m_templateFactory.modellingCoordinationTemplate;
			m_ventSystemTemplate				= m_templateFactory.ventilationSystemPanelTemplate;
			m_ventTemplate						= m_templateFactory.ventilationtPanelTemplate;
			m_pipeSystemTemplate				= m_templateFactory.pipingSystemPanelTemplate;
			m_pipeTemplate						= m_templateFactory.pipingPanelTemplate;
			m_eTemplate							= m_templateFactory.electricalPanelTemplate;
			m_eCalcTemplate						= m_templateFactory.electricalCalcPanelTemplate;
			m_circuitTemplate					= m_templateFactory.circuitPanelTemplate;
			m_schematicGenTemplate				= m_templateFactory.schematicGeneralPanelTemplate;
			m_schematicCreateTemplate			= m_templateFactory.schematicCreatePanelTemplate;
			m_schematicToolTemplate				= m_templateFactory.schematicToolPanelTemplate;
			m_schematicEditTemplate				= m_templateFactory.schematicEditPanelTemplate;
			m_schematicLinkTemplate				= m_templateFactory.schematicLinkPanelTemplate;
			m_schematicETemplate				= m_templateFactory.schematicElectricalPanelTemplate;
			// Used for the panel placed on the Modify tab rather than on an add-in tab.
			m_contextTemplate					= m_templateFactory.contextualPanelTemplate;
			m_utilityTemplate					= m_templateFactory.utilityToolsPanelTemplate;
		}

		/// <summary>
		/// The controlled application that tabs and panels are created on and whose
		/// ApplicationInitialized event defers the shared buttons.
		/// </summary>
		private UIControlledApplication m_application;

		private CRevRibbonPanelTemplate m_commonProjectTemplate;

		private CRevRibbonPanelTemplate m_commonCreateTemplate;

		private CRevRibbonPanelTemplate m_clashTemplate;

		private CRevRibbonPanelTemplate m_commonExpImpTemplate;

		private CRevRibbonPanelTemplate m_commonGenTemplate;

		private CRevRibbonPanelTemplate m_genTemplate;

		private CRevRibbonPanelTemplate m_modellingCoordinationTemplate;

		private CRevRibbonPanelTemplate m_ventSystemTemplate;

		private CRevRibbonPanelTemplate m_ventTemplate;

		private CRevRibbonPanelTemplate m_pipeSystemTemplate;

		private CRevRibbonPanelTemplate m_pipeTemplate;

		private CRevRibbonPanelTemplate m_eTemplate;

		private CRevRibbonPanelTemplate m_eCalcTemplate;

		private CRevRibbonPanelTemplate m_circuitTemplate;

		private CRevRibbonPanelTemplate m_schematicGenTemplate;

		private CRevRibbonPanelTemplate m_schematicCreateTemplate;

		private CRevRibbonPanelTemplate m_schematicToolTemplate;

		private CRevRibbonPanelTemplate m_schematicEditTemplate;

		private CRevRibbonPanelTemplate m_schematicLinkTemplate;

		private CRevRibbonPanelTemplate m_schematicETemplate;

		private CRevRibbonPanelTemplate m_contextTemplate;

		private CRevRibbonPanelTemplate m_utilityTemplate;

		private CRevRibbonPanelTemplate m_devTemplate;

		/// <summary>
		/// Kept after init, although create works only from the copied template fields.
		/// </summary>
		private CRevBelviLixRibbonPanelTemplateFactory m_templateFactory;
	}

	/// <summary>
	/// An application entry point for the Revit.
	/// </summary>
	public partial class BelviLixforRevit : IExternalApplication, IRevRevitAddIn, IDisposable
	{
		public System.Reflection.Assembly Loader
		{
			get
			{
				return this.m_asmLoader;
			}
			set
			{
				this.m_asmLoader = value;
			}
		}

		/// <summary>
		/// Wraps the native window pointer field in an IntPtr. GC.KeepAlive keeps this object
		/// reachable until the field has been read.
		/// </summary>
		public virtual unsafe IntPtr WindowHandle
		{
			get
			{
				IntPtr windowHandle = new IntPtr(m_rvtHwnd);
				GC.KeepAlive(this);
				return windowHandle;
			}
		}

		public virtual unsafe IntPtr MsgWindowHandle
		{
			get
			{
				IntPtr msgWindowHandle = new IntPtr(m_rvtMsgHwnd);
				GC.KeepAlive(this);
				return msgWindowHandle;
			}
		}

		/// <summary>
		/// Static and set at the start of OnStartup, so it is null before startup and shared by
		/// every caller afterwards.
		/// </summary>
		public static BelviLixforRevit instance
		{
			get
			{
				return sm_instance;
			}
		}

		/// <summary>
		/// Stored inverted, so the default false of m_ignoreExceptions means exceptions are
		/// reported until this is set to false.
		/// </summary>
		public bool reportExceptions
		{
			get
			{
				return !m_ignoreExceptions;
			}
			set
			{
				m_ignoreExceptions = !value;
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when no UI document is active instead of returning
		/// null.
		/// </summary>
		public Autodesk.Revit.DB.Document activeDocument
		{
			get
			{
				UIDocument dgd = UIApp.ActiveUIDocument;
				if (dgd == null)
				{
					throw new InvalidOperationException("Active UI document not available");
				}

				Document document = dgd.Document;
				GC.KeepAlive(this);
				return document;
			}
		}

		public Autodesk.Revit.ApplicationServices.Application application
		{
			get
			{
				return this.m_application;
			}
			set
			{
				this.m_application = value;
			}
		}

		/// <summary>
		/// Caches one UIApplication in a static field and reuses it while its Application equals
		/// this instance's application.
		/// </summary>
		public virtual UIApplication UIApp
		{
			get
			{
				UIApplication result;
				// All three conditions must hold to reuse the cache; a missing cache, or one built
				// for a different application, falls to the else branch.
				if (BelviLixforRevit.sm_uiApp != null && BelviLixforRevit.sm_uiApp.Application != null && BelviLixforRevit.sm_uiApp.Application.Equals(this.application))
				{
					GC.KeepAlive(this);
					result = BelviLixforRevit.sm_uiApp;
				}
				else
				{
					// Replaces the shared cache, so every later read by any instance gets this new
					// object.
					BelviLixforRevit.sm_uiApp = new UIApplication(this.application);
					result = BelviLixforRevit.sm_uiApp;
				}
				return result;
			}
		}

		/// <summary>
		/// Fetched from CParamDefs.instance on the first read, then cached for later reads.
		/// </summary>
		public CParamDefs paramDefinitions
		{
			get
			{
				if (this.m_paramDefinitions == null)
				{
					this.m_paramDefinitions = CParamDefs.instance(this.m_application);
				}
				GC.KeepAlive(this);
				return this.m_paramDefinitions;
			}
		}

		public virtual ExternalTaskManager taskManager
		{
			get
			{
				return this.m_externalTaskManager;
			}
		}

		public CRevBelviLixRibbonLayout ribbonLayout
		{
			get
			{
				return this.m_ribbonLayout;
			}
		}

		/// <summary>
		/// Reapplies the saved tab configuration to both panels. For the piping panel,
		/// isPipingToolsItemEnabled reads the configuration again for each command id.
		/// </summary>
		public void refreshRibbon()
		{
			this.m_ribbonLayout.refreshContextualTab();
			this.m_ribbonLayout.refreshPipingToolsTab(new Func<int, bool>(this.isPipingToolsItemEnabled));
		}

		/// <summary>
		/// Revit starts the add-in: keeps the instance, builds the ribbon, registers the tag tool's
		/// updater and the IFC batch export's event, and subscribes the document handlers. The Revit
		/// application itself is known once Revit has initialized.
		/// </summary>
		public virtual unsafe Result OnStartup(UIControlledApplication application)
		{
			try
			{
				// Set before the steps below run, so code they reach can already use instance.
				sm_instance = this;
				m_iPath = System.IO.Path.GetDirectoryName(typeof(BelviLixforRevit).Assembly.Location);
				m_pmResource = CRevResourceWrapper.New();
				m_unitManager = CRevUnitManager.New();
				m_externalTaskManager = new ExternalTaskManager();
				// m_application stays null until Revit raises ApplicationInitialized; the lambda
				// then takes the sender as the Revit Application.
				application.ControlledApplication.ApplicationInitialized += (sender, args) => this.m_application = sender as Autodesk.Revit.ApplicationServices.Application;

				m_ribbonLayout = new CRevBelviLixRibbonLayout(application, new CRevBelviLixRibbonPanelTemplateFactory());
				// create must come before addSharedCommandsWhenInitialized, so the common project
				// panel exists when the shared buttons are added.
				m_ribbonLayout.create();
				m_ribbonLayout.addSharedCommandsWhenInitialized();
				new CRevTagTool.CUpdater(application.ActiveAddInId).registerUpdater();
				CRevIfcBatchExportEvent.instance.registerApplicationInitializedEvent(application.ControlledApplication);

				application.ControlledApplication.DocumentSaving += new EventHandler<DocumentSavingEventArgs>(this.appDocumentSaving);
				application.ControlledApplication.DocumentSavingAs += new EventHandler<DocumentSavingAsEventArgs>(this.appDocumentSavingAs);
				application.ControlledApplication.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(this.appDocumentClosing);
				application.ControlledApplication.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(this.appDocumentClosed);
				// Reached only when every step above succeeded; OnShutdown unsubscribes and
				// releases resources only when this flag is true.
				m_initOK = true;
				return Result.Succeeded;
			}
			catch (Exception e)
			{
				// Any failure is shown to the user and reported to Revit as Failed, leaving
				// m_initOK false.
				TaskDialog.Show("BelviLix", "BelviLix could not start: " + e.Message);
				return Result.Failed;
			}
		}

		/// <summary>
		/// Does its cleanup once: the flag is cleared afterwards, so a second call returns
		/// Succeeded and does nothing.
		/// </summary>
		public virtual Result OnShutdown(UIControlledApplication application)
		{
			if (m_initOK)
			{
				application.ControlledApplication.DocumentSaving -= new EventHandler<DocumentSavingEventArgs>(this.appDocumentSaving);
				application.ControlledApplication.DocumentSavingAs -= new EventHandler<DocumentSavingAsEventArgs>(this.appDocumentSavingAs);
				application.ControlledApplication.DocumentClosing -= new EventHandler<DocumentClosingEventArgs>(this.appDocumentClosing);
				application.ControlledApplication.DocumentClosed -= new EventHandler<DocumentClosedEventArgs>(this.appDocumentClosed);
				// The task manager is disposed before this.Dispose frees the native helpers.
				m_externalTaskManager.Dispose();
				this.Dispose();
				m_initOK = false;
			}
			return Result.Succeeded;
		}

		/// <summary>
		/// A piping tool is enabled unless the saved tab configuration turns its command off.
		/// </summary>
		public bool isPipingToolsItemEnabled(int commandId)
		{
			CRevContextualTabConfig tabConfig = null;
			// With no readable configuration every command is enabled; otherwise the configuration
			// decides. The short-circuit keeps a null tabConfig from being used when readTabConfig
			// returns false.
			return !CRevBelviLixRibbonUtils.readTabConfig(ref tabConfig) || tabConfig.isItemEnabled(commandId);
		}

		private unsafe void appDocumentSaving(object sender, DocumentSavingEventArgs args)
		{
			this.stampBelviLixSaveInformation(args.Document);
		}

		private unsafe void appDocumentSavingAs(object sender, DocumentSavingAsEventArgs args)
		{
			this.stampBelviLixSaveInformation(args.Document);
		}

		private void appDocumentClosing(object sender, DocumentClosingEventArgs args)
		{
			// Family documents are skipped; only project documents reach the tag tool's close
			// step.
			if (!args.Document.IsFamilyDocument)
			{
				Document document = args.Document;
				if (document != null)
				{
					CRevTagTool.closeDocument(document);
				}
			}
		}

		private void appDocumentClosed(object sender, DocumentClosedEventArgs args)
		{
			// DocumentClosed gives only an id because the document is already gone, so
			// per-document state is looked up by id.
			CRevDocument.close(args.DocumentId);
		}

		private unsafe void stampBelviLixSaveInformation(Document rDoc)
		{
			// Only project documents are stamped.
			if (!rDoc.IsFamilyDocument)
			{
				String versionStr = CRevApplication.version().ToString();
				Element projectInfoElement = rDoc.ProjectInformation;
				if (projectInfoElement != null)
				{
					CElementParameters belviLixVersionParam;
					using (belviLixVersionParam = new CElementParameters(projectInfoElement))
					{
						String storedVersionStr = "";
						belviLixVersionParam.tryGetValue<String>(CSharedParamId.PROJECT_BELVILIX_INSTALLATION_VERSION, ref storedVersionStr);
						// The stored version is read first, and a transaction is opened only when
						// it differs, so a document that already holds the current version is not
						// modified.
						if (!storedVersionStr.Equals(versionStr))
						{
							// DocumentSaving and DocumentSavingAs are raised before Revit writes
							// the file, so the change is made before the write.
							using (Transaction t = new Transaction(rDoc, "Stamp version"))
							{
								t.Start();
								belviLixVersionParam.setValue<String>(CSharedParamId.PROJECT_BELVILIX_INSTALLATION_VERSION, versionStr);
								t.Commit();
							}

						}
					}
				}
			}
		}

		/// <summary>
		/// Frees the two native helpers that OnStartup created through New.
		/// </summary>
		private unsafe void releaseNativeResources()
		{
			CRevResourceWrapper.Delete(this.m_pmResource);
			CRevUnitManager.Delete(this.m_unitManager);
		}

		/// <summary>
		/// The native helpers are freed only when disposing is true.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.releaseNativeResources();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// Cleanup is already done, so the runtime need not run a finalizer for this object.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Native objects owned by this instance, created in OnStartup and deleted in
		/// releaseNativeResources.
		/// </summary>
		private unsafe CRevResourceWrapper* m_pmResource;

		private unsafe CRevUnitManager* m_unitManager;

		private CParamDefs m_paramDefinitions;

		/// <summary>
		/// Static, so the last instance started is the one that instance returns.
		/// </summary>
		private static BelviLixforRevit sm_instance;

		private Autodesk.Revit.ApplicationServices.Application m_application;

		private System.Reflection.Assembly m_asmLoader;

		/// <summary>
		/// Shared by all instances as the cache behind UIApp.
		/// </summary>
		private static UIApplication sm_uiApp;

		private string m_iPath;

		private bool m_ignoreExceptions;

		private bool m_initOK;

		private CRevBelviLixRibbonLayout m_ribbonLayout;

		private unsafe HWND__* m_rvtHwnd;

		private unsafe HWND__* m_rvtMsgHwnd;

		private ExternalTaskManager m_externalTaskManager;
	}

	partial class CRevAppInfo : Welvidor.BelviLix.API.V1.IMcInfo
	{
		/// <summary>
		/// Returns the short version number as decimal text; for example, a version of 24 gives
		/// "24".
		/// </summary>
		public virtual string BelviLixVersion
		{
			get
			{
				short version = CRevApplication.version();
				String toReturn = version.ToString();
				GC.KeepAlive(this);
				return toReturn;
			}
		}

		/// <summary>
		/// activeDocument throws InvalidOperationException when no UI document is active, before
		/// the market area is read through CRevDocument.get.
		/// </summary>
		public virtual string MarketArea
		{
			get
			{
				Document dgd = BelviLixforRevit.instance.activeDocument;
				if (dgd == null)
				{
					throw new InvalidOperationException("No active project document available.");
				}
				string toReturn = CRevDocument.get(dgd).marketArea;
				GC.KeepAlive(this);
				return toReturn;
			}
		}
	}

	/// <summary>
	/// An application entry point for the Revit not to scan unused references.
	/// </summary>
	public partial class CExtAssemblyLoader : IExternalDBApplication
	{
		/// <summary>
		/// Resolves the assemblies BelviLix references from its own folder, so Revit need not scan
		/// them up front.
		/// </summary>
		public ExternalDBApplicationResult OnStartup(Autodesk.Revit.ApplicationServices.ControlledApplication application)
		{
			// Registers for the whole application domain. The handler answers only for names whose
			// .dll sits in the add-in folder.
			AppDomain.CurrentDomain.AssemblyResolve += resolveFromAddInFolder;
			return ExternalDBApplicationResult.Succeeded;
		}

		public ExternalDBApplicationResult OnShutdown(Autodesk.Revit.ApplicationServices.ControlledApplication application)
		{
			// Removes the same static method that OnStartup added.
			AppDomain.CurrentDomain.AssemblyResolve -= resolveFromAddInFolder;
			return ExternalDBApplicationResult.Succeeded;
		}

		private static System.Reflection.Assembly resolveFromAddInFolder(object sender, ResolveEventArgs args)
		{
			string folder = System.IO.Path.GetDirectoryName(typeof(CExtAssemblyLoader).Assembly.Location);
			string path = System.IO.Path.Combine(folder, new System.Reflection.AssemblyName(args.Name).Name + ".dll");
			// Returning null lets other resolvers, or the normal load failure, handle the name.
			return System.IO.File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
		}
	}

	[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[ARevIgnoreViewChecking(false)]
	[ARevDatasetDemand(false)]
	[CommandId(CommandId.D3Dsection)]
	public partial class CExt3DSectionBox : CExtBaseCommand
	{
		/// <summary>
		/// Boxes the selected elements, or the ones the user picks when nothing is selected, in a 3D
		/// view: the active one, else the project's first 3D view, else a new one. The view is made
		/// active.
		/// </summary>
		private protected override bool performCommandTasks()
		{
			// An existing selection is used as is; only an empty one asks the user to pick.
			// Cancelling the pick raises OperationCanceledException, which Execute turns into
			// Cancelled.
			ICollection<ElementId> ids = m_uiDocument.Selection.GetElementIds();
			if (ids.Count == 0)
			{
				ids = m_uiDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, "Select the elements to box").Select(r => r.ElementId).ToList();
			}
			// Elements that are gone or have no model-space box (the null view argument) are
			// dropped. If none remain, the command returns false, which Execute turns into
			// Cancelled.
			List<BoundingBoxXYZ> boxes = ids.Select(id => m_document.GetElement(id)?.get_BoundingBox(null)).Where(b => b != null).ToList();
			if (boxes.Count == 0)
			{
				return false;
			}
			// The union box is grown by 0.5 on every side in Revit's internal unit, feet. For
			// example, boxes spanning X 0 to 2 and 3 to 5 give X from -0.5 to 5.5.
			const double margin = 0.5;
			BoundingBoxXYZ box = new BoundingBoxXYZ
			{
				Min = new XYZ(boxes.Min(b => b.Min.X) - margin, boxes.Min(b => b.Min.Y) - margin, boxes.Min(b => b.Min.Z) - margin),
				Max = new XYZ(boxes.Max(b => b.Max.X) + margin, boxes.Max(b => b.Max.Y) + margin, boxes.Max(b => b.Max.Z) + margin)
			};

			// A non-3D or template active view is replaced by the first non-template 3D view in
			// collector order.
			View3D view = m_document.ActiveView as View3D;
			if (view == null || view.IsTemplate)
			{
				view = new FilteredElementCollector(m_document).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(v => !v.IsTemplate);
			}
			using (Transaction t = new Transaction(m_document, "3D Section Box"))
			{
				t.Start();
				// The view is created in the same transaction as the box is set, so rolling back
				// on a missing view type leaves the document unchanged.
				if (view == null)
				{
					ViewFamilyType type = new FilteredElementCollector(m_document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional);
					if (type == null)
					{
						t.RollBack();
						TaskDialog.Show("BelviLix", "The project has no 3D view type.");
						return false;
					}
					view = View3D.CreateIsometric(m_document, type.Id);
				}
				// Replaces any section box the chosen view already had.
				view.SetSectionBox(box);
				t.Commit();
			}
			// Switched only after the transaction has been committed.
			m_uiDocument.ActiveView = view;
			return true;
		}
	}

	[ARevDatasetDemand(true)]
	[ARevValidViewType(new ViewType[]
	{
		ViewType.FloorPlan,
		ViewType.CeilingPlan,
		ViewType.EngineeringPlan,
		ViewType.AreaPlan,
		ViewType.Elevation,
		ViewType.Section,
		ViewType.ThreeD
	})]
	public abstract partial class CExtBaseCommand : IExternalCommand, IDirectCommand, IRevitCommand
	{
		// m_cmdId holds -1 cast to CommandId until Execute reads the attribute. m_status starts as
		// Succeeded, so only setStatus or a false result from Run changes it.
		public CExtBaseCommand()
		{
			this.m_status = Result.Succeeded;
			this.m_initOk = false;
			this.m_cmdId = (CommandId)(-1);
		}

		/// <summary>
		/// Revit runs the command: init from the command data, the demands of its attributes, the
		/// incomplete-command notice, Run and finishCommand. A refused demand cancels the command
		/// with a notice; an exception is written to the journal and returned as the message.
		/// </summary>
		public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			try
			{
				// The command data is kept so runPlugIn can pass it on to another command.
				this.m_commandData = commandData;
				this.init(commandData.Application);
				// Set only after init returns, so finishCommand runs only when the document fields
				// are filled.
				this.m_initOk = true;
				this.m_cmdId = CommandIdAttribute.of(GetType());
				Welvidor.BelviLix.Interfaces.IRevEnvironmentDemandProvider demands = this.environmentDemands;
				// The check is skipped when ignoreViewChecking is set or no types are listed;
				// otherwise a missing active view or a type outside the list cancels. For example,
				// when the list is the one declared on CExtBaseCommand, a Drafting view is refused
				// and a Section view passes.
				if (!demands.ignoreViewChecking && demands.validViewTypes.Length > 0 && (m_document.ActiveView == null || Array.IndexOf(demands.validViewTypes, m_document.ActiveView.ViewType) < 0))
				{
					TaskDialog.Show("BelviLix", "This command can't be run in the active view (" + (m_document.ActiveView?.ViewType.ToString() ?? "none") + "). Open one of these views: " + String.Join(", ", demands.validViewTypes) + ".");
					return Result.Cancelled;
				}
				// Without a dataset demand the flag is true and the document is not asked.
				this.m_datasetSelected = !demands.datasetDemand || m_rdocument.datasetSelected;
				if (!this.m_datasetSelected)
				{
					TaskDialog.Show("BelviLix", "This command needs the project's dataset. Select one with Manage Dataset first.");
					return Result.Cancelled;
				}
				// Gives a view that has no sketch plane a horizontal one, so commands placing
				// elements have a work plane.
				if (demands.viewWorkPlane && m_document.ActiveView.SketchPlane == null)
				{
					using (Transaction t = new Transaction(m_document, "Work Plane"))
					{
						t.Start();
						// A view with no level uses elevation 0. For example, a level at 10 gives
						// a plane through (0, 0, 10) with normal Z.
						double elevation = m_document.ActiveView.GenLevel?.Elevation ?? 0.0;
						m_document.ActiveView.SketchPlane = SketchPlane.Create(m_document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation)));
						t.Commit();
					}
				}
				// The notice is a WPF window; a command without the attribute never reaches it.
				if (GetType().IsDefined(typeof(ARevIncompleteCommandAttribute), false))
				{
					this.checkIncompleteAttribute();
				}
				bool done = this.Run();
				// A false result counts as Cancelled only while the status is still Succeeded, so
				// a Failed status set by setStatus or runPlugIn is kept.
				if (!done && this.m_status == Result.Succeeded)
				{
					this.m_status = Result.Cancelled;
				}
				return this.m_status;
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException)
			{
				// Raised when the user cancels a pick or a Revit operation; it is not treated as a
				// failure.
				return Result.Cancelled;
			}
			catch (Exception e)
			{
				// The journal is written only once init has set m_application. The exception
				// message goes back to Revit, which shows it for the Failed result.
				if (this.m_application != null)
				{
					this.writeJournalException(e.ToString());
				}
				message = e.Message;
				return Result.Failed;
			}
			finally
			{
				// Runs after every return path once init succeeded, including view, dataset and
				// exception exits.
				if (this.m_initOk)
				{
					this.finishCommand();
				}
			}
		}

		// Subclasses that override this skip the trigger subscription unless they call it
		// themselves.
		public virtual bool Run()
		{
			ITriggerEventSource trigger = this.commandTrigger();
			if (trigger != null)
			{
				// The base commandTrigger returns null, so only subclasses that override it
				// subscribe anything.
				BatchReactor.Default.SubscribeTriggeringEvents(trigger);
			}
			GC.KeepAlive(this);
			return this.performCommandTasks();
		}

		internal void setStatus(Result status)
		{
			this.m_status = status;
		}

		// Writes a fixed header line first, then the details only when they are non-empty.
		internal void writeJournalException(string additionalInfo)
		{
			this.m_application.WriteJournalComment("BelviLix exception:", true);
			// A null or empty additionalInfo leaves only the header in the journal.
			if (additionalInfo != null && additionalInfo.Length != 0)
			{
				this.m_application.WriteJournalComment(additionalInfo, false);
			}
			GC.KeepAlive(this);
		}

		// Static, so an id added here suppresses the notice for every later run of that command
		// until the application ends.
		private static readonly List<int> sm_ignoreIncompleteList = new List<int>();

		private protected object m_context;

		private protected ExternalCommandData m_commandData;

		private protected UIApplication m_uiApplication;

		private protected UIDocument m_uiDocument;

		private protected Autodesk.Revit.ApplicationServices.Application m_application;

		private protected Document m_document;

		private protected CRevDocument m_rdocument;

		private protected CommandId m_cmdId;

		private Result m_status;

		private bool m_initOk;

		private bool m_datasetSelected;

		private System.Globalization.CultureInfo m_RevitCulture;

		// Returns true on success; false becomes Cancelled unless the status was already changed.
		private protected abstract bool performCommandTasks();

		// Throws ArgumentException on a null uiApp.
		private protected virtual void init(UIApplication uiApp)
		{
			if (uiApp == null)
			{
				throw new ArgumentException("uiApp is null");
			}
			this.m_uiApplication = uiApp;
			this.m_uiDocument = this.m_uiApplication.ActiveUIDocument;
			this.m_application = this.m_uiApplication.Application;
			// With no active UI document this read fails after m_application is set, so Execute
			// writes the journal and returns Failed.
			this.m_document = this.m_uiDocument.Document;
			this.m_rdocument = CRevDocument.get(this.m_document);
			GC.KeepAlive(this);
		}

		// Built fresh on each read from GetType(), so the demands come from the runtime subclass's
		// attributes.
		private protected virtual Welvidor.BelviLix.Interfaces.IRevEnvironmentDemandProvider environmentDemands
		{
			get
			{
				return new CRevAttributeEnvDemandProvider(GetType());
			}
		}

		// The base returns null, so no triggering events are subscribed unless a subclass
		// overrides this.
		private protected virtual ITriggerEventSource commandTrigger()
		{
			return null;
		}

		// Empty hook for subclasses; Execute calls it from its finally block.
		private protected virtual void finishCommand()
		{
		}

		/// <summary>
		/// Runs a plug-in's own command with this command's data; its result is this command's status.
		/// </summary>
		private protected bool runPlugIn(IExternalCommand plugIn)
		{
			string message = "";
			// The plug-in gets a new empty ElementSet, and its message stays local to this method.
			Result result = plugIn.Execute(m_commandData, ref message, new ElementSet());
			setStatus(result);
			return result == Result.Succeeded;
		}

		private void checkIncompleteAttribute()
		{
			// Reads only the concrete type's own attribute, matching the IsDefined check in
			// Execute.
			object[] customAttributes = base.GetType().GetCustomAttributes(typeof(ARevIncompleteCommandAttribute), inherit: false);
			if (customAttributes.Length == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			int id = ((ARevIncompleteCommandAttribute)customAttributes[0]).id;
			// An id the user chose to hide shows no notice again.
			if (sm_ignoreIncompleteList.Contains(id))
			{
				GC.KeepAlive(this);
				return;
			}
			bool checkbox = false;
			MessageBoxWindow.ShowWithCheckBox("This feature is still under development. See release notes for more information.", "Feature Under Development", System.Windows.MessageBoxImage.Asterisk, out checkbox);
			// Ticking the box hides the notice for this id; without it, the notice appears on
			// every run.
			if (checkbox)
			{
				sm_ignoreIncompleteList.Add(id);
			}
			GC.KeepAlive(this);
		}
	}
}
