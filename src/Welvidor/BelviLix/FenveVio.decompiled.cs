/*
 * Holds a Revit add-in's commands for piping design, model editing and IFC batch export, plus a
 * singleton external event handler. The commands derive from CExtBaseCommand and do their work in
 * performCommandTasks, mostly by asking the user to pick elements and then changing them inside
 * one transaction. Connection-node placement runs as a chain of overridable steps: init sets the
 * family file name, selectProduct loads the family, installProduct places the node and derives its
 * pipe type, and editData and saveData write the node's data. CExtAddPipingConnectionNode
 * overrides init, editData and saveData to show a data window and store its values by pipe type.
 * The external event handler reads a one-shot registry flag and attaches Idling and
 * ApplicationInitialized handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Microsoft.Win32;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Command.Batch;
using Welvidor.BelviLix.Features.Calculation;
using Welvidor.BelviLix.Features.Ventilation;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix;

public partial class CRevIfcBatchExportEvent : IExternalEventHandler
{
	/// <summary>
	/// The registerIdlingEvent and unRegisterIdlingEvent methods dereference this field, so it must
	/// be set before either is called.
	/// </summary>
	private UIApplication m_uiApp;

	private static CRevIfcBatchExportEvent sm_instance;

	private ExternalEvent m_event;

	/// <summary>
	/// Lazily creates the single instance on first read. The private constructor keeps other code
	/// from making more.
	/// </summary>
	public static CRevIfcBatchExportEvent instance
	{
		get
		{
			if (sm_instance == null)
			{
				sm_instance = new CRevIfcBatchExportEvent();
			}
			return sm_instance;
		}
	}

	/// <summary>
	/// Revit shows this name for the external event. localStr supplies the text, with the English
	/// string as its fallback.
	/// </summary>
	public virtual string GetName()
	{
		string result = CRevString.localStr(21399, "IFC Batch Export");
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// ApplicationInitialized fires once, so the handler runs only if this is called during
	/// startup, before Revit finishes initializing.
	/// </summary>
	public void registerApplicationInitializedEvent(ControlledApplication app)
	{
		app.ApplicationInitialized += onApplicationInitialized;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Each call adds onIdling again, and combined delegates then call it once per subscription on
	/// every idle tick. Pair each call with unRegisterIdlingEvent.
	/// </summary>
	public void registerIdlingEvent()
	{
		m_uiApp.Idling += onIdling;
		GC.KeepAlive(this);
	}

	public void unRegisterIdlingEvent()
	{
		m_uiApp.Idling -= onIdling;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Creating the ExternalEvent binds it to this handler. Because the singleton is made on first
	/// access, that access must happen where Revit allows ExternalEvent.Create.
	/// </summary>
	private CRevIfcBatchExportEvent()
	{
		m_event = ExternalEvent.Create(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private unsafe bool checkRegistryStatus()
	{
		string text = null;
		// The registry subkey under the product key is built from Module1.VersionKey(), so every read and
		// write here uses that same per-call path.
		text = new string(Module1.VersionKey());
		text = "HKEY_CURRENT_USER\\Software\\Welvidor Oy\\BelviLix-RS\\" + text;
		// A positive flag is a one-shot request: it is reset to 0 before returning true, so the
		// next check returns false until something sets it again. A missing value yields the
		// default 0 and a missing key null, read as 0; a non-integer value would make the cast throw.
		if ((int)(Registry.GetValue(text, "EnableIFCBatchExport", 0) ?? 0) > 0)
		{
			Registry.SetValue(text, "EnableIFCBatchExport", 0);
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}
}
/// <summary>
/// Exports model files to IFC in batch. The command is also its own trigger source, announcing each
/// document before and after its export.
/// </summary>
[Journaling(JournalingMode.NoCommandData)]
[Transaction(TransactionMode.Manual)]
[CommandId(CommandId.CmdRevIFCBatchExporterWindow)]
public class CExtIfcBatchExport : CExtBaseCommand, ITriggerEventSource
{
	/// <summary>
	/// Backing delegates for OnBefore and OnAfter. The synchronized accessors replace them with new
	/// combined delegates.
	/// </summary>
	private EventHandler<Document> onBefore;

	private EventHandler<Document> onAfter;

	/// <summary>
	/// Parsed from a constant, so every call and every session gets the same id.
	/// </summary>
	public virtual Guid GlobalId
	{
		get
		{
			Guid guid = Guid.Parse("461de2b6-7ecf-4dba-bfa0-960d86663a71");
			GC.KeepAlive(this);
			return guid;
		}
	}

	public virtual event EventHandler<Document> OnBefore
	{
		// Synchronized on an instance method locks on this object, so concurrent adds and removes
		// cannot lose a subscriber.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			onBefore = (EventHandler<Document>)Delegate.Combine(onBefore, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			onBefore = (EventHandler<Document>)Delegate.Remove(onBefore, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected virtual void raise_OnBefore(object value0, Document value1)
	{
		EventHandler<Document> eventHandler = null;
		// Copying the field to a local means a remove between the null check and the call cannot
		// null out the delegate being invoked.
		eventHandler = onBefore;
		if (eventHandler != null)
		{
			eventHandler(value0, value1);
		}
	}

	public virtual event EventHandler<Document> OnAfter
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			onAfter = (EventHandler<Document>)Delegate.Combine(onAfter, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			onAfter = (EventHandler<Document>)Delegate.Remove(onAfter, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected virtual void raise_OnAfter(object value0, Document value1)
	{
		EventHandler<Document> eventHandler = null;
		eventHandler = onAfter;
		if (eventHandler != null)
		{
			eventHandler(value0, value1);
		}
	}

	/// <summary>
	/// Listeners that attach through this source see every document that exportBatch hands to the
	/// exporter.
	/// </summary>
	private protected override ITriggerEventSource commandTrigger()
	{
		ITriggerEventSource result = this;
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Builds a new provider on each read, taking the demands from attributes on the IfcBatchExport
	/// type.
	/// </summary>
	private protected override Interfaces.IRevEnvironmentDemandProvider environmentDemands
	{
		get
		{
			CRevAttributeEnvDemandProvider result = new CRevAttributeEnvDemandProvider(typeof(Features.Export.IfcBatchExport));
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Exports each model file of the batch configuration to IFC.
	/// </summary>
	private protected override bool performCommandTasks() => BatchUtils.runConfigured(configuration => exportBatch(m_application, configuration));

	/// <summary>
	/// Exports each model file of the batch configuration to IFC beside it, raising OnBefore and
	/// OnAfter around each.
	/// </summary>
	internal List<string> exportBatch(Autodesk.Revit.ApplicationServices.Application application, string configuration)
	{
		// The lambdas pass this command as the sender, so handlers receive the command rather than
		// the exporter as the event source.
		return Features.Export.IfcBatchExport.export(application, BatchUtils.documents(configuration), document => raise_OnBefore(this, document), document => raise_OnAfter(this, document));
	}
}
[Journaling(JournalingMode.NoCommandData)]
[Transaction(TransactionMode.Manual)]
public class CommandNotImplemented : IExternalCommand
{
	/// <summary>
	/// Runs in place of a command this version doesn't hold: tells the user so.
	/// </summary>
	public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		notify("This command");
		// Returning Cancelled means Revit treats the run as cancelled by the user and does not
		// show message.
		return Result.Cancelled;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool notify(string command)
	{
		Autodesk.Revit.UI.TaskDialog.Show("BelviLix", command + " is not implemented in this version of BelviLix.");
		return false;
	}
}
/// <summary>
/// A batchable command limited to floor plans by the view-type attribute. Options are not required
/// to run it in batch.
/// </summary>
[ARevDatasetDemand(false)]
[Transaction(TransactionMode.Manual)]
[BatchableCommand("b8f3284b-1166-4e01-8e6f-8767be16be17", CommandId.CmdRevAddBendSymbols, OptionsRequired = false)]
[CommandId(CommandId.CmdRevAddBendSymbols)]
[Journaling(JournalingMode.NoCommandData)]
[ARevValidViewType(new ViewType[] { ViewType.FloorPlan })]
public class CExtAddBendSymbols : CExtBaseCommand, Features.Common.IBatchFeature, IBatchCommand
{
	// The batch run logs to the default location under "Add Bend Symbol" and uses the same
	// environment demands as an interactive run.
	public virtual BatchCommandContext GetBatchExecutionContext()
	{
		return new BatchCommandContext(this, BatchUtils.DefaultLogFileLocation("Add Bend Symbol"), environmentDemands);
	}

	/// <summary>
	/// Places a bend symbol at each pipe elbow of the active floor plan that has none.
	/// </summary>
	private protected override bool performCommandTasks()
	{
		// ActiveView is the view the command acts on. The method returns true whatever the add
		// call found.
		Features.Piping.BendSymbols.add(m_document, m_document.ActiveView);
		return true;
	}
}
[CommandId(CommandId.CmdRevAddHydrantToDesignAreas)]
[ARevDatasetDemand(true)]
[Transaction(TransactionMode.Manual)]
[Journaling(JournalingMode.NoCommandData)]
public class CExtAddFireHydrantToDesignAreas : CExtBaseCommand
{
	/// <summary>
	/// The fire hydrant the user picks is counted in each design area the user picks then, under
	/// its size: 25, 45 or 70 mm, the nearest to its connector's diameter.
	/// </summary>
	private protected override bool performCommandTasks()
	{
		// The filter admits only elements with at least one piping connector, so the First call on
		// the next line always finds one.
		Element hydrant = m_document.GetElement(m_uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new Features.Common.ElementPredicateFilter(e => CRevElement.connectors(e).Any(c => c.Domain == Domain.DomainPiping)), CRevString.localStr(74430, "Select the fire hydrant")));
		// Radius is in Revit's internal feet, so it is doubled and then converted to millimetres.
		double diameter = UnitUtils.ConvertFromInternalUnits(CRevElement.connectors(hydrant).First(c => c.Domain == Domain.DomainPiping).Radius * 2, UnitTypeId.Millimeters);
		// The thresholds are the midpoints between sizes: (25+45)/2 = 35 and (45+70)/2 = 57.5. A
		// 50 mm connector gives 50 < 57.5, so it counts under size 45. A 60 mm connector counts
		// under 70.
		CSharedParamId count = diameter < 35 ? CSharedParamId.sharedparam_fire_hydrants_25 : diameter < 57.5 ? CSharedParamId.sharedparam_fire_hydrants_45 : CSharedParamId.sharedparam_fire_hydrants_70;
		// Only areas that carry the parameter for the chosen size can be picked, so the lookup in
		// the loop never returns null. Cancelling a pick throws out of the method before any
		// transaction starts.
		List<Element> areas = m_uiDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, new Features.Common.ElementPredicateFilter(e => e.LookupParameter(CParamDefs.name(count)) != null), CRevString.localStr(74431, "Select the design areas")).Select(m_document.GetElement).ToList();
		using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74432, "Add Fire Hydrant to Design Areas")))
		{
			transaction.Start();
			foreach (Element area in areas)
			{
				Parameter parameter = area.LookupParameter(CParamDefs.name(count));
				// Each picked area gains exactly one; picking an area again in the same run has no
				// further effect.
				parameter.Set(parameter.AsInteger() + 1);
			}
			transaction.Commit();
		}
		// With no areas picked, the empty transaction still commits, but the command reports
		// false.
		return areas.Count > 0;
	}
}
/// <summary>
/// Places a connection node at the open end of a duct or pipe. Subclasses supply the family file,
/// the data dialog and the storage of values through the virtual init, editData and saveData
/// methods.
/// </summary>
[ARevDatasetDemand(false)]
[Transaction(TransactionMode.Manual)]
[Journaling(JournalingMode.NoCommandData)]
public class CExtAddConnectionNode : CExtAddProduct
{
	private FamilySymbol m_familySymbol;

	private FamilyInstance m_familyInstance;

	private Reference m_reference;

	private Connector m_curveConnector;

	private Connector m_supplyPipeConnector;

	private Connector m_returnPipeConnector;

	private string m_filename;

	private XYZ m_installationPoint;

	private Level m_installationLevel;

	private bool m_userCanceled;

	/// <summary>
	/// Set by installProduct from pipeTypeOf. saveData in subclasses chooses which parameters to
	/// write by this code.
	/// </summary>
	private int m_pipeType;

	/// <summary>
	/// Reset to 0 by every init call.
	/// </summary>
	private int m_qpdSystemType;

	protected FamilySymbol familySymbol
	{
		get
		{
			return m_familySymbol;
		}
		set
		{
			m_familySymbol = value;
		}
	}

	protected FamilyInstance familyInstance
	{
		get
		{
			return m_familyInstance;
		}
		set
		{
			m_familyInstance = value;
		}
	}

	protected Reference reference
	{
		get
		{
			return m_reference;
		}
		set
		{
			m_reference = value;
		}
	}

	protected Connector curveConnector
	{
		get
		{
			return m_curveConnector;
		}
		set
		{
			m_curveConnector = value;
		}
	}

	protected XYZ installationPoint
	{
		get
		{
			return m_installationPoint;
		}
		set
		{
			m_installationPoint = value;
		}
	}

	protected Level installationLevel
	{
		get
		{
			return m_installationLevel;
		}
		set
		{
			m_installationLevel = value;
		}
	}

	protected string filename
	{
		get
		{
			return m_filename;
		}
		set
		{
			m_filename = value;
		}
	}

	protected bool userCanceled
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return m_userCanceled;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			m_userCanceled = value;
		}
	}

	protected int pipeType
	{
		get
		{
			return m_pipeType;
		}
		set
		{
			m_pipeType = value;
		}
	}

	protected int qpdSystemType
	{
		get
		{
			return m_qpdSystemType;
		}
		set
		{
			m_qpdSystemType = value;
		}
	}

	protected Connector supplyPipeConnector
	{
		get
		{
			return m_supplyPipeConnector;
		}
		set
		{
			m_supplyPipeConnector = value;
		}
	}

	protected Connector returnPipeConnector
	{
		get
		{
			return m_returnPipeConnector;
		}
		set
		{
			m_returnPipeConnector = value;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private protected override bool performCommandTasks()
	{
		// init runs first and can stop the command. Subclasses set filename there, and
		// selectProduct reads it.
		if (!init())
		{
			return false;
		}
		return base.performCommandTasks();
	}

	/// <summary>
	/// The node is the first type of the family of the node's file, loaded from Families beside
	/// the add-in when the project has none.
	/// </summary>
	private protected override CRevProduct selectProduct()
	{
		using (Transaction transaction = new Transaction(m_document, CRevString.localStr(62002, "Connection node")))
		{
			// Loading a family changes the document, so it needs an open transaction. It is
			// committed before the symbol is read.
			transaction.Start();
			Family family = CRevModellingUtil.family(m_document, filename);
			transaction.Commit();
			return new CRevProduct(Welvidor.RevitAPI.Element.FamilyExtension.Symbols(family)[0]);
		}
	}

	/// <summary>
	/// Installs the node at the open end of the duct or pipe the user picks, joined to it; the
	/// pipe's system gives the node's pipe type. Then the node's data are edited and saved.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private protected override bool installProduct(CRevProduct product)
	{
		Connector connector;
		familySymbol = product.familySymbol;
		// installAtOpenEnd returns, through connector, the open-end connector of the picked curve.
		// That connector gives the node's point, level and system below.
		familyInstance = new CRevProductInstaller(m_uiDocument, product).installAtOpenEnd(out connector);
		curveConnector = connector;
		installationPoint = connector.Origin;
		installationLevel = ((MEPCurve)connector.Owner).ReferenceLevel;
		// A duct has no piping system parameter, so the chain yields InvalidElementId, GetElement
		// returns null, the cast gives null and the classification falls back to Undefined.
		// pipeTypeOf then gives 0.
		MEPSystemType systemType = m_document.GetElement(connector.Owner.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM)?.AsElementId() ?? ElementId.InvalidElementId) as MEPSystemType;
		pipeType = pipeTypeOf(systemType?.SystemClassification ?? MEPSystemClassification.UndefinedSystemClassification);
		return editData();
	}

	/// <summary>
	/// The node's pipe type by its system: 11 heating and cooling, 21 domestic cold and 22 hot
	/// water, 31 sprinkler, 40 drainage, 45 gas (other pipe); 0 for none of these.
	/// </summary>
	internal static int pipeTypeOf(MEPSystemClassification classification)
	{
		// Example: ReturnHydronic returns 11; Sanitary, Vent and Storm all return 40; any
		// classification not listed returns 0.
		switch (classification)
		{
			case MEPSystemClassification.SupplyHydronic: case MEPSystemClassification.ReturnHydronic: return 11;
			case MEPSystemClassification.DomesticColdWater: return 21;
			case MEPSystemClassification.DomesticHotWater: return 22;
			case MEPSystemClassification.FireProtectWet: case MEPSystemClassification.FireProtectDry: case MEPSystemClassification.FireProtectPreaction: case MEPSystemClassification.FireProtectOther: return 31;
			case MEPSystemClassification.Sanitary: case MEPSystemClassification.Vent: case MEPSystemClassification.Storm: return 40;
			case MEPSystemClassification.OtherPipe: return 45;
		}
		return 0;
	}

	/// <summary>
	/// Edits the placed node's data and saves them; a node without data of its own only saves.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	protected virtual bool editData()
	{
		return saveData();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private protected override bool installationDataNeeded()
	{
		return false;
	}

	/// <summary>
	/// selectProduct already loaded the family, so the product's symbol is returned as is.
	/// </summary>
	private protected override FamilySymbol loadProduct(CRevProduct product)
	{
		FamilySymbol result = product.familySymbol;
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private protected override unsafe bool getInstallationData(CRevProduct product, CMrvDeviceInstallationInfo* iData)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected virtual bool init()
	{
		// Subclasses call this after setting their own state, as the piping node's init does after
		// filename.
		m_qpdSystemType = 0;
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected virtual bool saveData()
	{
		return true;
	}
}
[Transaction(TransactionMode.Manual)]
[CommandId(CommandId.CmdRevAddPipingConnectionNode)]
[ARevDatasetDemand(false)]
[Journaling(JournalingMode.NoCommandData)]
public class CExtAddPipingConnectionNode : CExtAddConnectionNode
{
	/// <summary>
	/// The window manager uses these ids, one for sprinkler nodes and one for all others, to tell
	/// the two node windows apart.
	/// </summary>
	public static string m_VmId;

	public static string m_VmIdSprinkler;

	/// <summary>
	/// The node's data fields below are filled only by accept from the window's view model and
	/// written to the node by saveData.
	/// </summary>
	private string m_comments;

	private double m_qv;

	private double m_dp;

	private double m_nominalFlowSum;

	private double m_maximumNominalFlow;

	private double m_power;

	private double m_sumOfLuOrCoefficient;

	private int m_numberOfDevices;

	private double m_continuousFlow;

	private double m_volume;

	private bool m_useTemperatureDifference;

	private double m_temperatureDifference;

	private bool m_useHigherHeating;

	private int m_numberOfSprinklers;

	private bool m_uniEn10779InUse;

	private int m_numberOfFireHydrantsSize25;

	private int m_numberOfFireHydrantsSize45;

	private int m_numberOfFireHydrantsSize70;

	[return: MarshalAs(UnmanagedType.U1)]
	private protected override unsafe bool getInstallationData(CRevProduct product, CMrvDeviceInstallationInfo* iData)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected override bool saveData()
	{
		CElementParameters parameters = null;
		Transaction transaction = new Transaction(m_document, CRevString.localStr(62002, "Connection node"));
		try
		{
			transaction.Start();
			parameters = new CElementParameters(familyInstance);
			try
			{
				parameters.setValue<string>(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, m_comments);
				if (pipeType == 40)
				{
					parameters.setValue((CSharedParamId)2009, m_qv, UnitTypeId.LitersPerSecond);
				}
				if (pipeType == 45)
				{
					parameters.setValue((CSharedParamId)2503, m_qv, UnitTypeId.LitersPerSecond);
					parameters.setValue((CSharedParamId)2504, m_power, UnitTypeId.Watts);
					parameters.setValue<int>((CParamId)1046, m_numberOfDevices);
					// For gas, isCiphe decides whether the pressure drop is stored or, in its
					// place, the higher-heating flag as 1 or 0.
					if (isCiphe())
					{
						parameters.setValue((CSharedParamId)2090, m_dp, UnitTypeId.Kilopascals);
					}
					else
					{
						int value = (m_useHigherHeating ? 1 : 0);
						parameters.setValue<int>((CSharedParamId)2575, value);
					}
				}
				if (pipeType == 21 || pipeType == 22)
				{
					parameters.setValue((CSharedParamId)2082, m_maximumNominalFlow, UnitTypeId.LitersPerSecond);
					parameters.setValue((CSharedParamId)2065, m_dp, UnitTypeId.Kilopascals);
					parameters.setValue((CSharedParamId)2083, m_nominalFlowSum, UnitTypeId.LitersPerSecond);
					parameters.setValue((CSharedParamId)2087, m_continuousFlow, UnitTypeId.LitersPerSecond);
					// The domestic water standard decides which of the two sum parameters holds
					// m_sumOfLuOrCoefficient and whether the device count is kept. Only standard 3
					// keeps it. Standards outside the listed values zero both sums and the count.
					if (m_rdocument.domesticWaterStandard == 5 || m_rdocument.domesticWaterStandard == 4 || m_rdocument.domesticWaterStandard == 8)
					{
						parameters.setValue<double>((CSharedParamId)2301, m_sumOfLuOrCoefficient);
						parameters.setValue<double>((CSharedParamId)2300, 0.0);
						parameters.setValue<int>((CParamId)1046, 0);
					}
					else if (m_rdocument.domesticWaterStandard == 3)
					{
						parameters.setValue<double>((CSharedParamId)2300, m_sumOfLuOrCoefficient);
						parameters.setValue<double>((CSharedParamId)2301, 0.0);
						parameters.setValue<int>((CParamId)1046, m_numberOfDevices);
					}
					else if (m_rdocument.domesticWaterStandard == 9 || m_rdocument.domesticWaterStandard == 10 || m_rdocument.domesticWaterStandard == 11 || m_rdocument.domesticWaterStandard == 12)
					{
						parameters.setValue<double>((CSharedParamId)2301, m_sumOfLuOrCoefficient);
						parameters.setValue<double>((CSharedParamId)2300, 0.0);
						parameters.setValue<int>((CParamId)1046, 0);
					}
					else
					{
						parameters.setValue<double>((CSharedParamId)2301, 0.0);
						parameters.setValue<double>((CSharedParamId)2300, 0.0);
						parameters.setValue<int>((CParamId)1046, 0);
					}
				}
				if (pipeType == 11 || pipeType == 12)
				{
					parameters.setValue((CSharedParamId)2065, m_dp, UnitTypeId.Kilopascals);
					parameters.setValue((CSharedParamId)2470, m_volume, UnitTypeId.Liters);
					parameters.setValue((CSharedParamId)2058, m_power, UnitTypeId.Watts);
					parameters.setValue((CSharedParamId)2346, m_temperatureDifference, UnitTypeId.Celsius);
				}
				if (pipeType == 31)
				{
					parameters.setValue((CSharedParamId)2664, m_qv, UnitTypeId.LitersPerMinute);
					// The window's value is divided by 1000 before it is stored in bars, so 1500
					// becomes 1.5.
					parameters.setValue((CSharedParamId)2065, m_dp / 1000.0, UnitTypeId.Bars);
					parameters.setValue<int>((CSharedParamId)2660, m_numberOfSprinklers);
					// Hydrant counts are written only when the UNI EN 10779 flag is set; otherwise
					// the node's existing counts stay as they are.
					if (m_uniEn10779InUse)
					{
						parameters.setValue<int>((CSharedParamId)2661, m_numberOfFireHydrantsSize25);
						parameters.setValue<int>((CSharedParamId)2662, m_numberOfFireHydrantsSize45);
						parameters.setValue<int>((CSharedParamId)2663, m_numberOfFireHydrantsSize70);
					}
				}
				// If a setValue throws before this line, the transaction is disposed uncommitted
				// and Revit rolls its changes back.
				transaction.Commit();
				GC.KeepAlive(this);
				return true;
			}
			finally
			{
				// The parameters are disposed in the inner finally, before the transaction in the
				// outer one.
				if (parameters != null)
				{
					((IDisposable)parameters).Dispose();
				}
			}
		}
		finally
		{
			((IDisposable)transaction)?.Dispose();
		}
	}

	/// <summary>
	/// The node is the piping connection node family.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	protected override bool init()
	{
		// The name must be set before base.init and before selectProduct loads the family by it.
		filename = "Piping Connection Node";
		return base.init();
	}

	/// <summary>
	/// The node data window edits the node's data; its OK saves them.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	protected override bool editData()
	{
		Welvidor.BelviLix.ViewModels.CRevPipingConnectionNodeVM vm = new Welvidor.BelviLix.ViewModels.CRevPipingConnectionNodeVM(pipeType);
		// The && means accept, and so saveData, runs only when the window returns true.
		return showNodeDataWindow(vm) && accept(vm);
	}

	// The window is made here, apart, so that the command runs up to it where WPF is missing.
	private bool showNodeDataWindow(Welvidor.BelviLix.ViewModels.CRevPipingConnectionNodeVM vm)
	{
		// The view model was built for this pipeType, and the window id separates sprinkler
		// windows from all other node windows.
		return Welvidor.WPFAPI.Views.Utils.WindowManager.Instance.ShowWindow(new GUI.Views.PipingConnectionNodeWindow(), vm, pipeType == 31 ? m_VmIdSprinkler : m_VmId, true);
	}

	/// <summary>
	/// Takes the data the window gives and saves them on the placed node.
	/// </summary>
	internal bool accept(Welvidor.BelviLix.ViewModels.CRevPipingConnectionNodeVM vm)
	{
		// Values are copied as the view model gives them, with no checks here, and then saved.
		m_comments = vm.Comments;
		m_qv = vm.Qv;
		m_dp = vm.Dp;
		m_nominalFlowSum = vm.NominalFlowSum;
		m_maximumNominalFlow = vm.MaximumNominalFlow;
		m_power = vm.Power;
		m_sumOfLuOrCoefficient = vm.SumOfLuOrCoefficient;
		m_numberOfDevices = vm.NumberOfDevices;
		m_continuousFlow = vm.ContinuousFlow;
		m_volume = vm.Volume;
		m_useTemperatureDifference = vm.UseTemperatureDifference;
		m_temperatureDifference = vm.TemperatureDifference;
		m_useHigherHeating = vm.UseHigherHeating;
		m_numberOfSprinklers = vm.NumberOfSprinklers;
		m_uniEn10779InUse = vm.UniEn10779InUse;
		m_numberOfFireHydrantsSize25 = vm.FireHydrantsSize25;
		m_numberOfFireHydrantsSize45 = vm.FireHydrantsSize45;
		m_numberOfFireHydrantsSize70 = vm.FireHydrantsSize70;
		return saveData();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected bool isCiphe()
	{
		CRevDocument cRevDocument = null;
		cRevDocument = CRevDocument.get(m_document);
		if (cRevDocument.gasStandard == 5)
		{
			GC.KeepAlive(this);
			return false;
		}
		return true;
	}

	protected int getNumberOfFireHydrants(ListCollectionView listCollectionView)
	{
		int result = 0;
		SimpleItemVM simpleItemVM = (SimpleItemVM)listCollectionView.CurrentItem;
		// A description that is not an integer gives 0 hydrants.
		if (int.TryParse(simpleItemVM.Description, out var number))
		{
			result = number;
		}
		GC.KeepAlive(this);
		return result;
	}

	static CExtAddPipingConnectionNode()
	{
		// New GUIDs are drawn once per process, so each id stays the same within a session and
		// differs between sessions.
		Guid guid = Guid.NewGuid();
		m_VmId = guid.ToString();
		guid = Guid.NewGuid();
		m_VmIdSprinkler = guid.ToString();
	}
}
[CommandId(CommandId.CmdRevBendChanger)]
[Journaling(JournalingMode.NoCommandData)]
[Transaction(TransactionMode.Manual)]
[ARevDatasetDemand(false)]
public class CExtBendChanger : CExtBaseCommand
{
	/// <summary>
	/// Gives the elbows the user picks the type of the elbow the user picks first.
	/// </summary>
	private protected override bool performCommandTasks()
	{
		// The same elbow-only filter serves both picks, so only elbows can be the model or be
		// changed.
		Features.Common.ElementPredicateFilter elbows = new Features.Common.ElementPredicateFilter(e => CRevModellingUtil.isFitting(e, PartType.Elbow));
		Element model = m_document.GetElement(m_uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, elbows, CRevString.localStr(74440, "Select the bend whose type to use")));
		IList<Reference> changed = m_uiDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, elbows, CRevString.localStr(74441, "Select the bends to change"));
		using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74442, "Bend Changer")))
		{
			transaction.Start();
			foreach (Reference reference in changed)
			{
				// Every picked elbow takes the model's type; picking the model itself again
				// changes nothing.
				m_document.GetElement(reference).ChangeTypeId(model.GetTypeId());
			}
			transaction.Commit();
		}
		return changed.Count > 0;
	}
}
[Journaling(JournalingMode.NoCommandData)]
[CommandId(CommandId.CmdRevPipeWorkWaterSizing)]
[ARevVirtualDbContentId(VirtualDataContentId.DesignAreaQv, VirtualDataContentId.DesignAreaExtra)]
[Transaction(TransactionMode.Manual)]
[ARevDatasetDemand(false)]
public class CExtPipeWorkWaterSizingNew : CExtBaseCommand
{
	[return: MarshalAs(UnmanagedType.U1)]
	private protected override bool performCommandTasks()
	{
		Features.Calculation.CalculationsCommon<Interop.Calculation.CRevPipeWorkWaterSizing> calculation = null;
		// The calculation type is chosen by the generic argument, and its Do result becomes the
		// command's result.
		calculation = new Features.Calculation.CalculationsCommon<Interop.Calculation.CRevPipeWorkWaterSizing>(m_uiApplication);
		bool result = calculation.Do();
		GC.KeepAlive(this);
		return result;
	}
}
[CommandId(CommandId.CmdRevGasCalculation)]
[Transaction(TransactionMode.Manual)]
[Journaling(JournalingMode.NoCommandData)]
[ARevVirtualDbContentId(VirtualDataContentId.DesignAreaQ, VirtualDataContentId.AdditionalDevices, VirtualDataContentId.DesignAreaExtra)]
[ARevDatasetDemand(false)]
public class CExtGasCalculationNew : CExtBaseCommand
{
	[return: MarshalAs(UnmanagedType.U1)]
	private protected override bool performCommandTasks()
	{
		Features.Calculation.CalculationsCommon<Interop.Calculation.CRevGasCalculation> calculation = null;
		calculation = new Features.Calculation.CalculationsCommon<Interop.Calculation.CRevGasCalculation>(m_uiApplication);
		bool result = calculation.Do();
		GC.KeepAlive(this);
		return result;
	}
}
[Journaling(JournalingMode.NoCommandData)]
[Transaction(TransactionMode.Manual)]
[ARevDatasetDemand(false)]
[CommandId(CommandId.CmdRevDiversityFactors)]
public class CExtDiversityFactors : CExtBaseCommand
{
	[return: MarshalAs(UnmanagedType.U1)]
	private protected override bool performCommandTasks()
	{
		DiversityFactor diversityFactor = null;
		// Both diversity subclasses below inherit this body unchanged, so all three commands run
		// the same DiversityFactor and differ only in their command id attribute.
		diversityFactor = new DiversityFactor(m_uiApplication);
		bool result = diversityFactor.Do();
		GC.KeepAlive(this);
		return result;
	}
}
[Transaction(TransactionMode.Manual)]
[Journaling(JournalingMode.NoCommandData)]
[ARevDatasetDemand(false)]
[CommandId(CommandId.CmdRevDiversityFactorsGas)]
public class CExtGasDiversity : CExtDiversityFactors
{
}
[CommandId(CommandId.CmdRevDiversityFactorsHeatingAndCooling)]
[Transaction(TransactionMode.Manual)]
[Journaling(JournalingMode.NoCommandData)]
[ARevDatasetDemand(false)]
public class CExtHeatingAndCoolingDiversity : CExtDiversityFactors
{
}
/// <summary>
/// Owns a native pipe series released on Dispose. There is no finalizer, so only an explicit
/// Dispose frees it.
/// </summary>
public class PipeSeriesInjectable : Interfaces.IRevMCInjectable, IDisposable
{
	private unsafe CQpdPipeSeries* m_series;

	/// <summary>
	/// Ownership of m_series is released through Module1.FreeNative. The pointer is not cleared
	/// afterwards, so calling Dispose twice would release it again.
	/// </summary>
	private unsafe void releaseSeries()
	{
		CQpdPipeSeries* series = m_series;
		if (series != null)
		{
			Module1.FreeNative(series, 1u);
		}
		GC.KeepAlive(this);
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Only the disposing path releases the series; a false argument does nothing.
		if (disposing)
		{
			releaseSeries();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		// No finalizer is declared here, so this only matters to a subclass that adds one.
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
[Transaction(TransactionMode.Manual)]
[ARevDatasetDemand(true)]
[CommandId(CommandId.CmdRevPipeSizeUpdate)]
[ARevVirtualDbCategories(BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_FlexPipeCurves, BuiltInCategory.OST_PipeFitting)]
[Journaling(JournalingMode.NoCommandData)]
public class CExtPipeSeriesDataInjection : CExtDataInjection
{
	private protected override string transactionText
	{
		get
		{
			string result = CRevString.localStr(49302, "Pipe Series Updater");
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// A pipe whose diameter its series' segment doesn't list takes the segment's nearest size at
	/// least as large, or its largest.
	/// </summary>
	private protected override bool inject(Element element)
	{
		// Non-pipes give a null segment and are skipped by the check below.
		Autodesk.Revit.DB.Plumbing.PipeSegment segment = (element as Autodesk.Revit.DB.Plumbing.Pipe)?.PipeSegment;
		double diameter = (element as MEPCurve)?.Diameter ?? 0.0;
		// Sizes are sorted ascending, so the first size at least as large as the diameter is the
		// nearest one above it.
		List<double> sizes = segment?.GetSizes().Select(s => s.NominalDiameter).OrderBy(d => d).ToList();
		// Checking segment for null first keeps sizes.Count from running on a null list. A pipe
		// already at a listed size is left unchanged and reported as false.
		if (segment == null || sizes.Count == 0 || CExtCreatePipeSeries.hasSize(segment, diameter))
		{
			return false;
		}
		// With sizes 15, 20 and 25, a diameter of 22 becomes 25. A diameter of 30 has no size as
		// large, so DefaultIfEmpty supplies the last and largest, 25. Both cases are in the same
		// internal units as Diameter.
		element.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(sizes.Where(d => d >= diameter).DefaultIfEmpty(sizes.Last()).First());
		return true;
	}
}
