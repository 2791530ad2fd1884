using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Schematic Settings command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_schematic_settings )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( true )]
    public class CExtSchematicSettings :
        CExtBaseCommand
    {
    }
}
