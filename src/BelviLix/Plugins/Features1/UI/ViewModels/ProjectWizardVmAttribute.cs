using System;

namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// Makes a view model a page of the project wizard: its title, place and page style.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ProjectWizardVmAttribute : Attribute
    {
        public string Name { get; set; }

        public int Order { get; set; }

        public string StyleName { get; set; }
    }
}
