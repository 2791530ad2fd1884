using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using MCREV_Interop;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
   /// <summary>
   /// Removes bend symbols; the attribute limits the command to floor plan views.
   /// </summary>
   [ARevDatasetDemand(false)]
   [ARevValidViewType(ViewType.FloorPlan)]
   [Transaction(TransactionMode.Manual)]
   [CommandId(CommandId.PipeWorkRemoveBendSymbols)]
   [Journaling(JournalingMode.NoCommandData)]
   public class CExtRemoveBendSymbols : CExtBaseCommand
   {
      /// <summary>
      /// Deletes the bend symbols of the active floor plan.
      /// </summary>
      private protected override bool performCommandTasks()
      {
         Welvidor.BelviLix.Features.Piping.BendSymbols.remove(m_document, m_document.ActiveView);
         return true;
      }
   }
}
