using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Welvidor.BelviLix.Command.Batch;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The IFC batch export's event: once Revit is up it watches, while idle, the registry flag that asks
    /// for an IFC batch export, and raises itself to run the export in the API context.
    /// </summary>
    public partial class CRevIfcBatchExportEvent
    {
        /// <summary>
        /// Exports each model file of the batch configuration to IFC, as the command does, with
        /// the batch reactor listening; without a batch configuration there is nothing to export.
        /// </summary>
        public virtual void Execute(UIApplication app)
        {
            string configuration = BatchUtils.configurationFile();
            if (File.Exists(configuration))
            {
                CExtIfcBatchExport command = new CExtIfcBatchExport();
                BatchReactor.Default.SubscribeTriggeringEvents(command);
                command.exportBatch(app.Application, configuration);
            }
        }

        private void onApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            m_uiApp = new UIApplication((Application)sender);
            registerIdlingEvent();
        }

        private void onIdling(object sender, IdlingEventArgs args)
        {
            if (checkRegistryStatus())
            {
                m_event.Raise();
            }
        }
    }
}
