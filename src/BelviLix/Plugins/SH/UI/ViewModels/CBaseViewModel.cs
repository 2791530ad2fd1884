namespace BelviLix.Plugins.SH.UI.ViewModels
{
    /// <summary>
    /// Base of the support and hanger tools' view models: the plug-ins' view model base, with the
    /// external event that runs a window's work in Revit's API context.
    /// </summary>
    public class CBaseViewModel : NorroVan.CBaseViewModel
    {
    }
}
