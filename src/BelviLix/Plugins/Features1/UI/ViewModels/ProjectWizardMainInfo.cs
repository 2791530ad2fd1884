namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// A page of the project wizard: its attribute (title, style) and its view model.
    /// </summary>
    public class ProjectWizardMainInfo
    {
        public ProjectWizardVmAttribute ExtraInfo { get; set; }

        public ProjectWizardBaseVm BaseVm { get; set; }
    }
}
