/*
 * Builds the wizard from the fixed list of page types. Each type is sorted by its attribute's
 * Order, created through its parameterless constructor, given the document and the external event,
 * filled from the document, and paired with its attribute. SelectedItem falls back to the first
 * page until one is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.Models;
using NorroVan.Utils;

namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// The project wizard: its pages, in the order of their ProjectWizardVmAttribute, each read from
    /// the document.
    /// </summary>
    public class ProjectWizardVm : NotifyPropertyChanged
    {
        // The pages; their attributes give their titles, order and styles.
        private static readonly Type[] sm_pages = { typeof(ProjectWizardScopeBoxesVm), typeof(ProjectWizardLevelsVM), typeof(ProjectWizardGridsVM), typeof(ProjectWizardSpacesVm) };

        private ProjectWizardMainInfo m_selectedItem;

        public List<ProjectWizardMainInfo> Datas { get; } = new List<ProjectWizardMainInfo>();

        public ProjectWizardMainInfo SelectedItem
        {
            // Until a page is chosen, this gives the first page, or null when there are no pages.
            // The fallback is stored without a change notice, so it stays even if Datas changes
            // later.
            get => m_selectedItem ?? (m_selectedItem = Datas.FirstOrDefault());
            set { m_selectedItem = value; OnPropertyChanged(); }
        }

        public static ProjectWizardVm Create(UIDocument uiDoc, ExternalEventHelper externalEventHelper)
        {
            ProjectWizardVm vm = new ProjectWizardVm();
            // Every page type must carry ProjectWizardVmAttribute; without it, reading Order
            // throws.
            foreach (Type type in sm_pages.OrderBy(t => t.GetCustomAttribute<ProjectWizardVmAttribute>().Order))
            {
                // The type needs a public parameterless constructor and must derive from
                // ProjectWizardBaseVm, or the cast fails.
                ProjectWizardBaseVm page = (ProjectWizardBaseVm)Activator.CreateInstance(type);
                page.UIDoc = uiDoc;
                page.ExternalEventHelper = externalEventHelper;
                // This runs only after UIDoc and ExternalEventHelper are set, since the page reads
                // the document through them.
                page.InitData();
                vm.Datas.Add(new ProjectWizardMainInfo { ExtraInfo = type.GetCustomAttribute<ProjectWizardVmAttribute>(), BaseVm = page });
            }
            return vm;
        }
    }
}
