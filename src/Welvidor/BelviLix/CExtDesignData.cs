// ******************************** Class CExtDesignData **********************************
// Class to create a DesignData command
// No command data, since command properties are handled in a different way
// ****************************************************************************************
using DBSelectArray = System.Collections.Generic.List<CRevDBSelect>;

using System.Linq;
using System.Collections.Generic;
using Welvidor;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Models;
using Welvidor.BelviLix.Models.Common;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.InstallationTools;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Feature.Core.IFC;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.SelectionBox;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common.ErrorHandling;
using Welvidor.BelviLix.UIAdapters;
using Welvidor.RevitCommonUtils;
using RevitCommonUtilsDotNet;
using System.Windows;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Manual transaction mode leaves transactions to the command's own code, and journaling keeps
    /// no command data; the ARev attributes ask for the dataset, a dataset save with the number
    /// given, all virtual content, the insulation and accessory categories, and no view check.
    /// </summary>
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [ARevDatasetDemand(true)]
    [ARevDatasetSaveDemand(true, 22452)]
    [ARevIgnoreViewChecking(true)]
    [ARevVirtualDbContentId(VirtualDataContentId.All)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_DuctInsulations, BuiltInCategory.OST_PipeInsulations, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_PipeAccessory)]
    [CommandId(CommandId.DesignData)]
    public class CExtDesignData: CExtBaseCommand
    {
        /// <summary>
        /// Opens the system types of piping and ventilation, on the piping tab in a plumbing view;
        /// OK applies the edits.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The domain is piping only when there is an active view and its discipline is
            // Plumbing; a null active view or any other discipline, such as Mechanical, gives
            // HVAC.
            Domain domain = m_document.ActiveView != null && m_document.ActiveView.Discipline == ViewDiscipline.Plumbing ? Domain.DomainPiping : Domain.DomainHvac;
            // The view model lives only while the window call runs and is disposed as soon as
            // showWindow returns, whatever it returns.
            using (Welvidor.BelviLix.ViewModels.SystemTypeManagerVM vm = new Welvidor.BelviLix.ViewModels.SystemTypeManagerVM(m_document, domain))
            {
                return showWindow(vm);
            }
        }

        private static bool showWindow(Welvidor.BelviLix.ViewModels.SystemTypeManagerVM vm)
        {
            // The window manager's bool becomes the command's result; each call passes a new
            // window but the same id.
            return Welvidor.WPFAPI.Views.Utils.WindowManager.Instance.ShowWindow(new SystemTypeManagerWindow(), vm, sm_vmId, true);
        }

        /// <summary>
        /// Made once when the type is initialized, so all runs in one Revit session share this id
        /// and each session gets a new one.
        /// </summary>
        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
