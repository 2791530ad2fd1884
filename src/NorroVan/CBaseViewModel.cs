namespace NorroVan
{
    /// <summary>
    /// Base of the plug-ins' dialog view models: WPFAPI's view model base, with the external event
    /// that runs the dialog's work in Revit's API context after the command.
    /// </summary>
    public class CBaseViewModel : Welvidor.WPFAPI.ViewModels.VMBase
    {
        public NorroVan.Utils.ExternalEventHelper ExternalEventHelper { get; set; }
    }
}
