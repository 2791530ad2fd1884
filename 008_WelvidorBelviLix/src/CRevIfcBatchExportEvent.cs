using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The IFC batch export's event: once Revit is up it watches, while idle, the registry flag that asks
    /// for an IFC batch export, and raises itself to run the export in the API context.
    /// </summary>
    public partial class CRevIfcBatchExportEvent
    {
        public virtual void Execute(UIApplication app)
        {
            CommandNotImplemented.notify("IFC Batch Export");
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
