using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using MCREV;
using MCREV_API;
using MCREV_Common;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Selection;
using WPFAPI.Exception;
using RevitCommonUtils;
using Welvidor.BelviLix.GUI.Views.Utilities;
using Welvidor.BelviLix.ReferenceXMLModel.GroupItems;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI.Exception;
using Welvidor.Utilities;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    //! Selection Area command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_selection_area )]
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Section,
        ViewType.ThreeD,
        ViewType.DraftingView,
        ViewType.Legend,
        ViewType.Detail
    } )]
    public class CExtSelectionArea :
        CExtBaseCommand
    {
    }
}
