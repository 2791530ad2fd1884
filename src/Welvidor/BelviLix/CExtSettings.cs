using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using BelviLix.Interoperations.Commands;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Create new project wizard.
    /// </summary>
    [ARevDatasetDemand (false)]   
    [Journaling(JournalingMode.NoCommandData),
    Transaction(TransactionMode.Manual),
    Command.CommandId(Command.CommandId.RevitCommandProjectWizard)]
    public class CExtProjectWizard : CExtBaseCommand
    {
        /// <summary>
        /// Starts the project wizard plug-in.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            return runPlugIn(new NorroVan.ProjectWizard());
        }
    }

    /// <summary>
    /// Show Product Properties dialog. Shared command
    /// </summary>
    [ARevDatasetDemand(false),
    Transaction(TransactionMode.Manual),
    Journaling(JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandPrdtProperties),
    SharedCommand("56A4C964-1071-4052-81DD-6E0C0D9AA521")]
    public class CExtShowProductProperties : CExtBaseCommand
    {
        /// <summary>
        /// Shows the properties of the selected product, or of the one the user picks.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            CRevProductProperties.show(m_uiDocument, "Product Properties", null);
            GC.KeepAlive(this);
            return true;
        }
    }

    /// <summary>
    /// Show Cloud Products Properties dialog. Shared command
    /// </summary>
    [ARevDatasetDemand (false)]   
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandPrdtCloudProperties)]
    public class CExtShowCloudProperties : CExtShowProductProperties
    {
        /// <summary>
        /// Application name that cloud property handling leaves out.
        /// </summary>
        protected static String ExcludedCloudApp = "CLOUD";    

        /// <summary>
        /// Shows the cloud properties of the selected product, or of the one the user picks.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            CRevProductProperties.show(m_uiDocument, "Cloud Properties", ExcludedCloudApp);
            GC.KeepAlive(this);
            return true;
        }
    }

    /// <summary>
    /// Synchronizing of object parameters between linked and host projects
    /// by the shared parameters.
    /// </summary>
    [ARevValidViewType(ViewType.FloorPlan,
                        ViewType.CeilingPlan,
                        ViewType.EngineeringPlan,
                        ViewType.AreaPlan,
                        ViewType.Elevation,
                        ViewType.Section,
                        ViewType.Legend,
                        ViewType.Detail,
                        ViewType.DraftingView,
                        ViewType.ThreeD),
    ARevDatasetDemand(false),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),    
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandLinkSynch)]
    public class CExtSynchParameters : CExtBaseCommand
    {
        /// <summary>
        /// Always reports success, whatever the synchronization run does.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            CRevSynchParameters synch = null;

            synch = new CRevSynchParameters(m_uiDocument);
            synch.run();

            GC.KeepAlive(this);
            return true;
        }
    }
}
