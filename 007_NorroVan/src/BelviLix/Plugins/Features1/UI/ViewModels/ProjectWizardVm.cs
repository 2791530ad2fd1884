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
    /// The project wizard: its pages (the page view models that carry ProjectWizardVmAttribute, in
    /// their order), each read from the document.
    /// </summary>
    public class ProjectWizardVm : NotifyPropertyChanged
    {
        private ProjectWizardMainInfo m_selectedItem;

        public List<ProjectWizardMainInfo> Datas { get; } = new List<ProjectWizardMainInfo>();

        public ProjectWizardMainInfo SelectedItem
        {
            get => m_selectedItem ?? (m_selectedItem = Datas.FirstOrDefault());
            set { m_selectedItem = value; OnPropertyChanged(); }
        }

        public static ProjectWizardVm Create(UIDocument uiDoc, ExternalEventHelper externalEventHelper)
        {
            ProjectWizardVm vm = new ProjectWizardVm();
            Type[] types;
            try
            {
                types = typeof(ProjectWizardBaseVm).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types.Where(t => t.IsSubclassOf(typeof(ProjectWizardBaseVm)) && !t.IsAbstract)
                .OrderBy(t => t.GetCustomAttribute<ProjectWizardVmAttribute>()?.Order ?? int.MaxValue))
            {
                ProjectWizardVmAttribute attribute = type.GetCustomAttribute<ProjectWizardVmAttribute>();
                if (attribute == null)
                {
                    continue;
                }
                ProjectWizardBaseVm page = (ProjectWizardBaseVm)Activator.CreateInstance(type);
                page.UIDoc = uiDoc;
                page.ExternalEventHelper = externalEventHelper;
                page.InitData();
                vm.Datas.Add(new ProjectWizardMainInfo { ExtraInfo = attribute, BaseVm = page });
            }
            return vm;
        }
    }
}
