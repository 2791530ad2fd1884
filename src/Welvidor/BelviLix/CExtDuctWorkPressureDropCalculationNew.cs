/*
 * A Revit command that runs the duct-work pressure drop calculation. The calculation runs through
 * the shared calculation wrapper, built from the UI application, and the wrapper's Do result is
 * the command's result.
 */
using System;
using Autodesk.Revit.Attributes;

namespace Welvidor.BelviLix
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual),
     Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
     Journaling(JournalingMode.NoCommandData),
     Command.CommandId(Command.CommandId.RevitCommandVDrop),
     ARevDatasetDemand (false),
     ARevVirtualDbContentId(VirtualDataContentId.Duct, VirtualDataContentId.DuctTerminal)]
    public class CExtDuctWorkPressureDropCalculationNew : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            Features.Calculation.CalculationsCommon<Interop.Calculation.CRevDuctWorkPressureDropCalculation> calc = null;

            calc = new Features.Calculation.CalculationsCommon<Interop.Calculation.CRevDuctWorkPressureDropCalculation>(m_uiApplication);

            // No extra checks here; success depends only on Do.
            bool retVal = calc.Do();

            // Stops the command object from being collected before Do has returned.
            GC.KeepAlive(this);
            return retVal; 
        }
    }
}
