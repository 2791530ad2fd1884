using System.Diagnostics;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.ViewModels;
using BelviLix.Plugins.Features1.UI.Views;
using NorroVan.Utils;

namespace BelviLix.Plugins.Features1.UI
{
    /// <summary>
    /// Opens the project wizard beside Revit: its pages apply their edits through the external
    /// event while the window stays open.
    /// </summary>
    public class ProjectWizardDirector
    {
        private readonly UIDocument m_uiDoc;

        public ProjectWizardDirector(UIDocument uiDoc)
        {
            m_uiDoc = uiDoc;
        }

        public void Execute(ExternalEventHelper externalEventHelper)
        {
            InvokeCommand.Application = m_uiDoc.Application;
            show(ProjectWizardVm.Create(m_uiDoc, externalEventHelper));
        }

        private static void show(ProjectWizardVm vm)
        {
            WinMain window = new WinMain { DataContext = vm };
            new WindowInteropHelper(window).Owner = Process.GetCurrentProcess().MainWindowHandle;
            window.Show();
        }
    }
}
