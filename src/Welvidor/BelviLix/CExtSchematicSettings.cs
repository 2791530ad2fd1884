/*
 * Shows a settings window bound to a view model built from the document and, on OK, asks the view
 * model to save. A failed save is reported in a dialog, and the command then returns false.
 */
using Welvidor.WPFAPI.Views.Utils;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Schematic Settings command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_schematic_settings )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( true )]
    public class CExtSchematicSettings :
        CExtBaseCommand
    {
        /// <summary>
        /// Shows the project's parameter mappings to edit; OK keeps them in Project Information.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            SchematicSettingsVM vm = new SchematicSettingsVM(m_document);
            // Cancel returns false before save is tried, so nothing is written.
            if (!showWindow(vm))
            {
                return false;
            }
            // Save returns false when the project's parameters are missing, which is what the
            // message below tells the user.
            if (!vm.save())
            {
                TaskDialog.Show("BelviLix", "The project lacks BelviLix's parameters. Add them in Options first.");
                return false;
            }
            return true;
        }

        private static bool showWindow(SchematicSettingsVM vm)
        {
            return WindowManager.Instance.ShowWindow(new SchematicSettingsWindow(), vm, sm_vmId, true);
        }

        /// <summary>
        /// A new id is made per process at type load, so this window's state is keyed for the
        /// session only.
        /// </summary>
        private static readonly string sm_vmId = System.Guid.NewGuid().ToString();
    }
}
