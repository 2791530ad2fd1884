/*
 * Runs the pipe-work pressure drop calculation as a Revit command. performCommandTasks builds a
 * CalculationsCommon over CRevPipeWorkPressureDropCalculation from the UI application, runs Do,
 * and returns Do's result.
 */
using System;
using Autodesk.Revit.Attributes;
using MCREV_Interop;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Features.Calculation;
using Welvidor.BelviLix.Interop.Calculation;

namespace Welvidor.BelviLix
{
   [ARevVirtualDbContentId(VirtualDataContentId.DeviceMep, VirtualDataContentId.Piping)]
   [ARevDatasetDemand(false)]
   [CommandId(CommandId.PipeWorkPressureDropCalculationNew)]
   [Transaction(TransactionMode.Manual)]
   [Journaling(JournalingMode.NoCommandData)]
   public class CExtpipeWorkPressureDropCalculationNew : CExtBaseCommand
   {
      private protected override bool performCommandTasks()
      {
         CalculationsCommon<CRevPipeWorkPressureDropCalculation> imp = null;
       
         imp = new CalculationsCommon<CRevPipeWorkPressureDropCalculation>(m_uiApplication);

         bool ret = imp.Do();
         // Keeps this command object reachable until Do has finished.
         GC.KeepAlive(this);
         return ret;
      }
   }
}
