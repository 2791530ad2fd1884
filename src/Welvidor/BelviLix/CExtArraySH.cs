using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using BelviLix.Plugins.SH.UI.ViewModels;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHInteraction;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Places copies of the selected support, else of the one the user picks, in a row along the
    /// MEP element it carries: the panel beside Revit gives the count and offset, and its Accept
    /// places them.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevDatasetDemand(false)]
    public class CExtArraySH : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            SHInteraction interaction = new SHInteraction(m_document);
            SHInteractionManager.GetInstance().SHInteraction = interaction;
            Point3D picked = null;
            FamilyInstance support = Module1.PickSupportInstance(m_uiDocument.Selection, m_uiDocument, true, ref picked);
            showPanel(interaction.GetSHInstance(support.UniqueId));
            return true;
        }

        private void showPanel(SHInstance support)
        {
            ArraySHVM vm = ArraySHVM.getInstance();
            vm.ArraySupport = support;
            vm.ExternalEventHelper = new NorroVan.Utils.ExternalEventHelper(m_uiApplication);
            vm.showUI(m_uiApplication.MainWindowHandle);
        }
    }
}
