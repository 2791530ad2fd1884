/*
 * Defines Revit commands for placing horizontal crossings and for routing segments of a fixed main
 * category. The crossing command creates its implementation in init, forwards the host, settings,
 * wizard and drawing steps to it, then finishes and disposes it in finishCommand. Those forwarding
 * overrides read m_crossingImp without a null check, so they depend on init having run and
 * finishCommand not yet having cleared the field. Each routing command passes its document and the
 * category from the virtual getter to CRevRoutingTool.route, and the subclasses differ only in
 * that category and in their attributes.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix {
	/// <summary>
	/// Unlike the routing commands below, this command passes false to the dataset demand attribute
	/// and declares no virtual database categories or content ids.
	/// </summary>
	[ARevDatasetDemandAttribute(false)]
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.MultiHorizontalCrossing)]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	public class CExtMultiHorizontalCrossing : CExtConnectionBase {
		/// <summary>
		/// Holds the wizard pointer returned by the implementation, cast to the crossing wizard
		/// type. Nothing in this class frees it.
		/// </summary>
		private unsafe global::CCrossingRouteWizard* m_crossingWizard;
		/// <summary>
		/// Declared as the general crossing type, but init always assigns the horizontal
		/// implementation. It is null before the first init and again after finishCommand.
		/// </summary>
		private CRevCrossingImp m_crossingImp;
		public CExtMultiHorizontalCrossing() {
			// The localized title replaces the default text assigned in the base constructor.
			this.m_cmdDefaultTxt = CRevString.localStr(65938, "Multi Horizontal Crossing");
			System.GC.KeepAlive(this);
		}
		protected override void init() {
			base.init();
			// The crossing implementation is created only once and reused across init calls, but
			// it is reinitialized every time.
			if (this.m_crossingImp == null) {
				// The implementation is built only after base.init has run, and it receives the
				// command's UI document.
				this.m_crossingImp = (new CRevMultiHorizontalCrossingImp(this.m_uiDocument));
			}
			this.m_crossingImp.init();
			System.GC.KeepAlive(this);
		}
		/// <summary>
		/// The implementation finishes, is disposed and is cleared before base cleanup, so a later
		/// init creates a new one.
		/// </summary>
		private protected override void finishCommand() {
			if (this.m_crossingImp != null) {
				// The implementation finishes its work before it is disposed, so it is still
				// usable while finishing.
				this.m_crossingImp.finishCommand();
				((IDisposable)this.m_crossingImp).Dispose();
				this.m_crossingImp = null;
			}
			// Base cleanup runs last, after the implementation has been released.
			base.finishCommand();
		}
		protected override unsafe global::CConnectionHostArray* askHosts(global::CConnectionHostArray* hosts) {
			// The hosts argument is ignored. The array comes entirely from the implementation,
			// which collects the hosts itself.
			return this.m_crossingImp.askHosts();
		}
		protected override unsafe bool askSettings(global::CRouteSettings* settings) {
			// The settings pointer is handed over unchanged, and the implementation's answer
			// becomes the command's answer.
			return this.m_crossingImp.askSettings(settings);
		}
		protected override unsafe global::CRouteWizard* createRouteWizard() {
			// The crossing wizard is kept in the field, but the caller receives the address of its
			// embedded CRouteWizard member.
			this.m_crossingWizard = (global::CCrossingRouteWizard*)this.m_crossingImp.createRouteWizard();
			return &this.m_crossingWizard->CRouteWizard;
		}
		protected override unsafe bool drawRoute(global::CRouteArray* routes) {
			// Drawing is delegated as well; the routes pointer is passed through unchanged.
			return this.m_crossingImp.drawRoute(routes);
		}
		/// <summary>
		/// Nothing follows the drawing of a crossing.
		/// </summary>
		protected override void postOperations() {
		}
	}
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[ARevDatasetDemandAttribute(false)]
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	public class CExtRoutingToolBase : CExtBaseCommand {
		/// <summary>
		/// Backs only the base getter and setter. Until something assigns it, it holds the enum's
		/// default value.
		/// </summary>
		private Autodesk.Revit.DB.BuiltInCategory m_category;
		/// <summary>
		/// Each derived routing command overrides this with its fixed main curve category and
		/// supplies no setter, so the base field is not used by those commands.
		/// </summary>
		private protected virtual Autodesk.Revit.DB.BuiltInCategory category {
			get {
				Autodesk.Revit.DB.BuiltInCategory builtInCategory_ = m_category;
				return builtInCategory_;
			}
			set {
				m_category = value;
			}
		}
		/// <summary>
		/// Routes segments of the tool's category between two open ends the user picks.
		/// </summary>
		private protected override bool performCommandTasks() {
			// Reading through the virtual property lets each subclass supply its own category, and
			// the result of route is returned as the command's result.
			return CRevRoutingTool.route(this.m_uiDocument, this.category);
		}
	}
	/// <summary>
	/// The routing tools demand the dataset and list virtual database categories and content for
	/// their discipline.
	/// </summary>
	[ARevDatasetDemandAttribute(true)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[ARevVirtualDbCategoriesAttribute(new Autodesk.Revit.DB.BuiltInCategory[] { Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves, Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting, Autodesk.Revit.DB.BuiltInCategory.OST_DuctInsulations, Autodesk.Revit.DB.BuiltInCategory.OST_DuctAccessory })]
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.DuctRoutingTool)]
	[ARevVirtualDbContentIdAttribute(new VirtualDataContentId[] { VirtualDataContentId.Ventilation, VirtualDataContentId.Common })]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	public class CExtDuctRoutingTool : CExtRoutingToolBase {
		private protected override Autodesk.Revit.DB.BuiltInCategory category
		{
			get {
				// Ducts are the primary category; fittings, insulation and accessories listed in
				// the attribute are handled together with it.
				Autodesk.Revit.DB.BuiltInCategory lv1 = Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves;
				return lv1;
			}
		}
	}
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.PipeRoutingTool)]
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[ARevVirtualDbContentIdAttribute(new VirtualDataContentId[] { VirtualDataContentId.Piping, VirtualDataContentId.Common })]
	[ARevDatasetDemandAttribute(true)]
	[ARevVirtualDbCategoriesAttribute(new Autodesk.Revit.DB.BuiltInCategory[] { Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves, Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting, Autodesk.Revit.DB.BuiltInCategory.OST_PipeInsulations, Autodesk.Revit.DB.BuiltInCategory.OST_PipeAccessory })]
	public class CExtPipeRoutingTool : CExtRoutingToolBase {
		private protected override Autodesk.Revit.DB.BuiltInCategory category
		{
			get {
				// Pipe curves are the main category here; the pipe fittings, insulation and
				// accessories appear only in the attribute list.
				Autodesk.Revit.DB.BuiltInCategory lv1 = Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves;
				return lv1;
			}
		}
	}
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	[ARevDatasetDemandAttribute(true)]
	[ARevVirtualDbCategoriesAttribute(new Autodesk.Revit.DB.BuiltInCategory[] { Autodesk.Revit.DB.BuiltInCategory.OST_CableTray, Autodesk.Revit.DB.BuiltInCategory.OST_CableTrayFitting })]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.CableTrayRoutingTool)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[ARevVirtualDbContentIdAttribute(new VirtualDataContentId[] { VirtualDataContentId.Common })]
	public class CExtCableTrayRoutingTool : CExtRoutingToolBase {
		private protected override Autodesk.Revit.DB.BuiltInCategory category
		{
			get {
				// Cable tray content uses only the common dataset, unlike ducts and pipes.
				Autodesk.Revit.DB.BuiltInCategory lv1 = Autodesk.Revit.DB.BuiltInCategory.OST_CableTray;
				return lv1;
			}
		}
	}
	[ARevVirtualDbCategoriesAttribute(new Autodesk.Revit.DB.BuiltInCategory[] { Autodesk.Revit.DB.BuiltInCategory.OST_Conduit, Autodesk.Revit.DB.BuiltInCategory.OST_ConduitFitting })]
	[ARevVirtualDbContentIdAttribute(new VirtualDataContentId[] { VirtualDataContentId.Common })]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.ConduitRoutingTool)]
	[ARevDatasetDemandAttribute(true)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	public class CExtConduitRoutingTool : CExtRoutingToolBase {
		private protected override Autodesk.Revit.DB.BuiltInCategory category
		{
			get {
				// Conduit curves are the main category, with conduit fittings listed in the
				// attribute and only common content.
				Autodesk.Revit.DB.BuiltInCategory lv1 = Autodesk.Revit.DB.BuiltInCategory.OST_Conduit;
				return lv1;
			}
		}
	}
}
