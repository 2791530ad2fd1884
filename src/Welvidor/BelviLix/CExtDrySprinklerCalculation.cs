/*
 * Runs the dry sprinkler calculation. It builds the shared CalculationsCommon driver, specialized
 * with CRevDrySprinklerCalculation, on the UI application and returns the driver's result as the
 * command's result.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Features.Calculation;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.GUI.Interfaces;
using Welvidor.BelviLix.Features.ProductInstall;
using Welvidor.BelviLix.UI;
using Revit.Async;
using Welvidor.BelviLix.Data;
using Welvidor.BelviLix.MEPProject;

namespace Welvidor.BelviLix
{
    [ARevDatasetDemand(false)]
    [Journaling(JournalingMode.UsingCommandData)]
    [CommandId(CommandId.DrySprinklerCalculation)]
    [Transaction(TransactionMode.Manual)]
    public class CExtDrySprinklerCalculation : CExtBaseCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        override private protected bool performCommandTasks()
        {
            CalculationsCommon<CRevDrySprinklerCalculation> calculations = null;

            // The driver is created fresh on each run from m_uiApplication, and whatever Do
            // returns becomes the command's success or failure.
            calculations = new CalculationsCommon<CRevDrySprinklerCalculation>(m_uiApplication);

            return (calculations.Do());
        }
    }
}
