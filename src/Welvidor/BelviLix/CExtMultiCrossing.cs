using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MagiAPI.DatasetManagement.ConnectionRoutingCommands;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Command;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Multi directional crossing command
    [Journaling( JournalingMode.UsingCommandData )]
    [CommandIdAttribute( CommandId.cmd_multi_crossing_all )]
    [Transaction( TransactionMode.Manual )]
    [ARevDatasetDemandAttribute( false )]
    public class CExtMultiCrossing : CExtBaseCommand
    {
        //! Finish the command
        private protected override unsafe void finishCommand()
        {
        }

        /// <summary>
        /// Crosses the picked segments with the picked one, in the direction it calls for.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            using( CRevMultiCrossingImp crossingImp = new CRevMultiCrossingImp( m_uiDocument ) )
            {
                return crossingImp.cross();
            }
        }

        /// <summary>
        /// Public field with no use in this class.
        /// </summary>
        public int m_originalViewDetail;
    }
}
