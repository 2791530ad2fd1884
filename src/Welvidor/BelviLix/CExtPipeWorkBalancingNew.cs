/*
 * Runs the pipe-work balancing calculation as a Revit command. performCommandTasks builds a
 * CalculationsCommon over CRevPipeWorkBalancing from the UI application, runs Do, and returns Do's
 * result as the command result.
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
   [CommandId(CommandId.PipeWorkBalancingNew)]
   [Transaction(TransactionMode.Manual)]
   [Journaling(JournalingMode.NoCommandData)]
   public class CExtPipeWorkBalancingNew : CExtBaseCommand
   {
      private protected override bool performCommandTasks()
      {
         CalculationsCommon<CRevPipeWorkBalancing> imp = null;

         imp = new CalculationsCommon<CRevPipeWorkBalancing>(m_uiApplication);

         bool ret = imp.Do();
         // Keeps this command object reachable until Do has returned, so it cannot be collected
         // while the calculation is still running.
         GC.KeepAlive(this);
         return ret;
      }
   }
}
