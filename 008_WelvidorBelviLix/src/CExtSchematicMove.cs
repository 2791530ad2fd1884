using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ReferenceXMLModel;
using Welvidor.BelviLix.ReferenceXMLModel.GroupItems;
using Welvidor.RevitAPI.Exception;
using Welvidor.RevitAPI.Selection;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Schematic Move command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_schematic_move )]
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.DraftingView,
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Legend,
        ViewType.Detail
    } )]
    public class CExtSchematicMove :
        CExtBaseCommand
    {
    }
}
