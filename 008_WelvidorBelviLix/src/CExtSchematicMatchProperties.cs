using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
    //! Schematic Match Properties command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_schematic_match_properties )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.DraftingView
    } )]
    public class CExtSchematicMatchProperties :
        CExtBaseCommand
    {
    }
}
