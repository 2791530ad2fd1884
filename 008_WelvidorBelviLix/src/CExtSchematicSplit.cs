using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.Views;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    //! Schematic Split command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_split_schematic )]
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Section,
        ViewType.Legend,
        ViewType.Detail,
        ViewType.DraftingView,
        ViewType.ThreeD
    } )]
    public class CExtSchematicSplit :
        CExtBaseCommand
    {
    }
}
