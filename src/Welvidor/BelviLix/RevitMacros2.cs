/*
 * Holds the native wide-string array's destruct hook and the multi vertical crossing command. The
 * command runs the base connection-wizard steps by forwarding host picking, settings, wizard
 * creation and drawing to a CRevMultiVerticalCrossingImp built in init.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size=12), NativeCppClass]
internal struct CWszArray {
	[SpecialName]
	public unsafe static void destruct(CWszArray* wszArray)
	{
		global::Module1.destroyWszArray(wszArray);
	}
}
namespace Welvidor.BelviLix {
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.MultiVerticalCrossing)]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[ARevDatasetDemandAttribute(false)]
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	public class CExtMultiVerticalCrossing : CExtConnectionBase {
		private unsafe global::CCrossingRouteWizard* m_crossingWizard;
		private CRevCrossingImp m_crossingImp;
		public CExtMultiVerticalCrossing() {
			this.m_cmdDefaultTxt = CRevString.localStr(65940, "Multi Vertical Crossing");
			System.GC.KeepAlive(this);
		}
		protected override void init() {
			base.init();
			if (this.m_crossingImp == null) {
				// The implementation is created once and reused, but its init runs on every run.
				this.m_crossingImp = (new CRevMultiVerticalCrossingImp(this.m_uiDocument));
			}
			this.m_crossingImp.init();
			System.GC.KeepAlive(this);
		}
		private protected override void finishCommand() {
			// The implementation is finished, disposed and dropped before the base finish, so a
			// later init builds a new one.
			if (this.m_crossingImp != null) {
				this.m_crossingImp.finishCommand();
				((IDisposable)this.m_crossingImp).Dispose();
				this.m_crossingImp = null;
			}
			base.finishCommand();
		}
		protected override unsafe global::CConnectionHostArray* askHosts(global::CConnectionHostArray* hosts) {
			// The incoming hosts argument is ignored, and the implementation supplies the host
			// array.
			return this.m_crossingImp.askHosts();
		}
		protected override unsafe bool askSettings(global::CRouteSettings* settings) {
			return this.m_crossingImp.askSettings(settings);
		}
		protected override unsafe global::CRouteWizard* createRouteWizard() {
			// The full crossing wizard is kept here, while the base receives the address of its
			// CRouteWizard field, which it stores in m_wizard for routing and cleanup.
			this.m_crossingWizard = (global::CCrossingRouteWizard*)this.m_crossingImp.createRouteWizard();
			return &this.m_crossingWizard->CRouteWizard;
		}
		protected override unsafe bool drawRoute(global::CRouteArray* routes) {
			return this.m_crossingImp.drawRoute(routes);
		}
		/// <summary>
		/// Nothing follows the drawing of a crossing.
		/// </summary>
		protected override void postOperations() {
		}
	}
}
