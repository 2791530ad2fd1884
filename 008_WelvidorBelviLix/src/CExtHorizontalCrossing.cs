using System;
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
    //! Horizontal crossing command
    [Regeneration( RegenerationOption.Manual )]
    [Journaling( JournalingMode.UsingCommandData )]
    [CommandIdAttribute( CommandId.cmd_multi_crossing_straight )]
    [Transaction( TransactionMode.Manual )]
    [ARevDatasetDemandAttribute( false )]
    public class CExtHorizontalCrossing : CExtConnectionBase
    {
        private unsafe CCrossingRouteWizard* m_crossingWizard;
        private CRevCrossingImp m_crossingImp;

        //! Constructor
        public CExtHorizontalCrossing()
        {
            m_cmdDefaultTxt = CRevString.localStr( 65902, "Horizontal Crossing" );
            GC.KeepAlive( this );
        }

        //! Init the command
        protected override void init()
        {
            base.init();
            if( m_crossingImp == null )
            {
                // The implementation is created only once, so calling init again reuses it and
                // only calls its init.
                m_crossingImp = new CRevHorizontalCrossingImp( m_uiDocument );
            }

            m_crossingImp.init();
            GC.KeepAlive( this );
        }

        //! Finish the command
        private protected override unsafe void finishCommand()
        {
            // The implementation is finished before it is disposed and cleared, and the base
            // finish runs last; the null check makes a second finish do only the base part.
            if (m_crossingImp != null)
            {
                m_crossingImp.finishCommand();
                m_crossingImp.Dispose();
                m_crossingImp = null;
            }
            base.finishCommand();
        }
    }
}
