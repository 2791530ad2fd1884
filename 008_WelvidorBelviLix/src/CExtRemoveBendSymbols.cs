using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using MCREV_Interop;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
   /// <summary>
   /// Removes bend symbols; the attribute limits the command to floor plan views, and the body
   /// comes entirely from CExtBaseCommand.
   /// </summary>
   [ARevDatasetDemand(false)]
   [ARevValidViewType(ViewType.FloorPlan)]
   [Transaction(TransactionMode.Manual)]
   [CommandId(CommandId.PipeWorkRemoveBendSymbols)]
   [Journaling(JournalingMode.NoCommandData)]
   public class CExtRemoveBendSymbols : Command.CExtBaseCommand
   {
   }
}
