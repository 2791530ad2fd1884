using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using MCR.HVAC.DTO.Parameters;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.HVAC;
using MCR.API.DTO;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Runs only in a drafting view, needs the dataset loaded and saved under 21626, and needs the
    /// level property array.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [ARevValidViewType(ViewType.DraftingView)]
    [CommandId(CommandId.CmdRiserDiagramCreate)]
    [ARevDatasetDemand(true)]
    [ARevDatasetSaveDemandAttribute(true, 21626)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevPropertyArray(PropertyArrayId.Levels)]
    public class CExtRiserDiagram : CExtBaseCommand
    {
        public CExtRiserDiagram()
        {

        }
    }
}
