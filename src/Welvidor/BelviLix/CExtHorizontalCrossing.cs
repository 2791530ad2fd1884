/*
 * Horizontal crossing command on the connection base that hands each routing step to a
 * CRevHorizontalCrossingImp made in init. The askHosts, askSettings, createRouteWizard and
 * drawRoute overrides all forward to that object, so init must have run before any of them, or
 * m_crossingImp is null. finishCommand lets the implementation finish, disposes it and clears the
 * field before the base class finishes. postOperations does nothing.
 */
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
        /// <summary>
        /// Keeps the wizard pointer the implementation returns; createRouteWizard hands out the
        /// address of its embedded CRouteWizard part, not this pointer itself.
        /// </summary>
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
            // The implementation is reused across init calls on one command object and only
            // re-initialized; after finishCommand clears the field, the next init builds a new
            // one.
            if( m_crossingImp == null )
            {
                m_crossingImp = new CRevHorizontalCrossingImp( m_uiDocument );
            }

            m_crossingImp.init();
            GC.KeepAlive( this );
        }

        //! Finish the command
        private protected override unsafe void finishCommand()
        {
            // The null check lets finishCommand run when init never did or when it has already
            // finished, without touching a disposed implementation twice.
            if (m_crossingImp != null)
            {
                m_crossingImp.finishCommand();
                m_crossingImp.Dispose();
                m_crossingImp = null;
            }
            base.finishCommand();
        }

        //! The hosts the user picks and the segment they cross
        protected override unsafe CConnectionHostArray* askHosts( CConnectionHostArray* hosts )
        {
            // The hosts argument is not passed on; the implementation asks for hosts itself and
            // its own array is returned.
            return m_crossingImp.askHosts();
        }

        //! The crossing's settings
        protected override unsafe bool askSettings( CRouteSettings* settings )
        {
            return m_crossingImp.askSettings( settings );
        }

        //! The crossing route wizard
        protected override unsafe CRouteWizard* createRouteWizard()
        {
            m_crossingWizard = ( CCrossingRouteWizard* )m_crossingImp.createRouteWizard();
            // The routing base receives a pointer to the wizard's CRouteWizard field, while the
            // field above keeps the crossing-specific pointer.
            return &m_crossingWizard->CRouteWizard;
        }

        //! Draws the routes
        protected override unsafe bool drawRoute( CRouteArray* routes )
        {
            return m_crossingImp.drawRoute( routes );
        }

        //! Nothing follows the drawing of a crossing
        protected override void postOperations()
        {
        }
    }
}
