/*
 * A Revit command that runs the duct-work balancing calculation. It hands the UI application to
 * the generic calculation wrapper and returns the wrapper's outcome as the command result.
 */
using System;
using Autodesk.Revit.Attributes;

namespace Welvidor.BelviLix
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual),
     Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
     Journaling(JournalingMode.NoCommandData),
     Command.CommandId(Command.CommandId.RevitCommandVBalance),
     ARevDatasetDemand (false),
     ARevVirtualDbContentId(VirtualDataContentId.Duct, VirtualDataContentId.DuctTerminal)]
    public class CExtDuctWorkBalancingNew : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            Features.Calculation.CalculationsCommon<Interop.Calculation.CRevDuctWorkBalancing> calc = null;

            calc = new Features.Calculation.CalculationsCommon<Interop.Calculation.CRevDuctWorkBalancing>(m_uiApplication);

            // The result of Do becomes the command's return value unchanged.
            bool retVal = calc.Do();

            // Keeps this command object reachable until the calculation has returned.
            GC.KeepAlive(this);
            return retVal; 
        }
    }
}
