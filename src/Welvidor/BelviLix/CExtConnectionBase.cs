/*
 * Runs a connection wizard as one command. Derived classes supply host picking, settings, the
 * route wizard, drawing and follow-up steps, and performCommandTasks calls them in that fixed
 * order. The route wizard pointer is kept in m_wizard so that clearRouteArray can reach it after
 * the run.
 */
using System;

namespace Welvidor.BelviLix {
	public abstract class CExtConnectionBase : CExtBaseCommand {
		protected bool m_executeStatus;
		protected bool m_settingStatus;
		protected bool m_confChanged;
		protected bool m_forceInit;
		protected bool m_saveSettings;
		protected int m_cmdLngId;
		protected string m_cmdDefaultTxt;
		protected bool m_cancelOperation;
		private unsafe global::CRouteWizard* m_wizard;
		protected unsafe abstract global::CConnectionHostArray* askHosts(global::CConnectionHostArray* hosts);
		protected unsafe abstract bool askSettings(global::CRouteSettings* settings);
		protected unsafe abstract global::CRouteWizard* createRouteWizard();
		protected unsafe abstract bool drawRoute(global::CRouteArray* routes);
		protected abstract void postOperations();
		public unsafe CExtConnectionBase() {
			this.m_wizard = null;
			this.m_cmdLngId = global::Module1.connectionWizardLngId;
			this.m_cmdDefaultTxt = "Connection wizard";
		}
		protected virtual void init() {
		}
		/// <summary>
		/// The connection wizard's run: the hosts the user picks, the settings, the routes the wizard
		/// gives them, their drawing and what follows it.
		/// </summary>
		private protected override unsafe bool performCommandTasks() {
			init();
			global::CConnectionHostArray* hosts = askHosts(null);
			// A null host array ends the run with false before the try block, so neither cleanup
			// step runs for it.
			if (hosts == null) {
				return false;
			}
			try {
				global::CRouteSettings settings;
				if (!askSettings(&settings)) {
					return false;
				}
				this.m_wizard = createRouteWizard();
				bool drawn = drawRoute(global::CRouteWizard.route(this.m_wizard, hosts, &settings));
				postOperations();
				return drawn;
			}
			finally {
				// The finally block runs on every exit once hosts exist, including a refused
				// settings dialog, so clearRouteArray is called and the host array deleted once
				// per run.
				clearRouteArray();
				global::CConnectionHostArray.delete(hosts);
			}
		}
		protected virtual unsafe void clearRouteArray() {
			global::Module1.clearWizardRouteArray(this.m_wizard);
			System.GC.KeepAlive(this);
		}
	}
}
