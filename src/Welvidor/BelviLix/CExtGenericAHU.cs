/*
 * Runs a new NorroVan.GenericAHU plug-in through the base command's runPlugIn and returns its
 * result as the command's outcome, so all the work happens inside that plug-in.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Create generic AHU equipment.
    /// </summary>
    [ARevDatasetDemand(true),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),    
    Command.CommandId(Command.CommandId.RevitMVentGenericAHUCommand)]
    public class CExtGenericAHU : CExtBaseCommand
    {
        /// <summary>
        /// Starts the generic AHU plug-in.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            return runPlugIn(new NorroVan.GenericAHU());
        }
    }
}
