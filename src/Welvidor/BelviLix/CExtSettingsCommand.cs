using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The Options: the user's settings and the active project's. Runs in any view, without a
    /// dataset.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevDatasetDemand(false)]
    [ARevIgnoreViewChecking(true)]
    [CommandId(CommandId.Settings)]
    public class CExtSettings : CExtBaseCommand
    {
        /// <summary>
        /// Shows the Options on the user's and the project's settings. OK saves both, the user's in
        /// the settings file and the project's in Project Information (a notice tells when the
        /// project lacks BelviLix's parameters), and the ribbon takes the contextual tab's commands
        /// again.
        /// </summary>
        private protected override unsafe bool performCommandTasks()
        {
            CMrvAppSettings* appSettings = CMrvAppSettings.load(CMrvAppSettings.path);
            CMrvProjectSettings* prjSettings = CMrvProjectSettings.load(m_document);
            try
            {
                String files = CMrvSettingsText.get(CMrvAppSettings.text(appSettings, CMrvAppSettings.Text.SharedParameterFiles));
                CRevBelviLixOptions options = new CRevBelviLixOptions(m_document, files.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList());
                CRevOptionsVM vm = new CRevOptionsVM(prjSettings, appSettings, options, m_uiApplication);
                if (!showWindow(vm))
                {
                    return false;
                }
                vm.saveSettings();
                CMrvAppSettings.save(appSettings, CMrvAppSettings.path);
                if (!CMrvProjectSettings.save(prjSettings, m_document))
                {
                    Autodesk.Revit.UI.TaskDialog.Show("BelviLix", "The project's settings were not kept: the project has no BelviLix parameters. Add them with Add Parameters to Project on the Options' Parameters page.");
                }
                BelviLixforRevit.instance?.refreshRibbon();
                return true;
            }
            finally
            {
                CMrvAppSettings.Delete(appSettings);
                CMrvProjectSettings.Delete(prjSettings);
            }
        }

        private static bool showWindow(CRevOptionsVM vm)
        {
            return WindowManager.Instance.ShowWindow(new CRevOptionsWindow(), vm, sm_vmId, true);
        }

        private static readonly string sm_vmId = Guid.NewGuid().ToString();
    }
}
