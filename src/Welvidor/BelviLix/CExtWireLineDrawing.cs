/*
 * Wire variant of the line-drawing command. Its three overrides choose which families are offered,
 * which family is loaded from disk when the project has none, and which view model backs the
 * window. The base command calls the filter, then calls the loader inside its own transaction only
 * when the filter leaves nothing, then opens the window. The symbol chosen there is what the base
 * command draws with.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using RevitCommonUtils;
using RevitCommonUtils.Logging;
using WPFAPI.Exception;
using WPFAPI.VM.Interfaces;
using WPFAPI.GUI.Utilities;
using BelviLix.RevitAPI;
using BelviLix.Revit.Common.Element;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI.Exception;
using Welvidor.Utilities;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    //! Command for wire line drawing
    [Journaling(JournalingMode.UsingCommandData)]    
    [Transaction(TransactionMode.Manual)]
    [CommandId( CommandId.cmd_multi_wire_drawing )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( true )]
    public class CExtWireLineDrawing : CExtLineDrawing
    {                
        /// <summary>
        /// Runs once for this type before its first use, giving every instance of the command the
        /// same window id for the life of the process; another process gets a different one.
        /// </summary>
        static CExtWireLineDrawing()
        {
            Guid asmGuid = Guid.NewGuid();

            m_VmId = asmGuid.ToString();
        }

        protected override bool showWindow( LineDrawingWindow lineDrawingWnd, List< Family > families )
        {
            CRevWireLineDrawingVM wireLineDrawingVM = new CRevWireLineDrawingVM( m_document, families );
            // Opens the shared line-drawing window over a wire view model with this type's id;
            // false means the dialog did not succeed and the base command returns without drawing.
            bool dialogOk = WindowManager.Instance.ShowWindow( lineDrawingWnd, wireLineDrawingVM, m_VmId, true );
            if( dialogOk )
            {
                // Only a successful dialog overwrites the field, so on cancel it keeps whatever
                // value it had.
                m_selectedFamilySymbol = wireLineDrawingVM.selectedFamilySymbol;
            }
            GC.KeepAlive( this );
            return dialogOk;
        }

        protected override bool isSupportedLineType( FamilySymbol fs )
        {
            bool result = false;
            using( CElementParameters fsParams = new CElementParameters( fs ) )
            {
                // A symbol qualifies only by having a parameter with this exact name; its value is
                // not read, and the wrapper is disposed before returning.
                result = fsParams.paramExists( "Wire Line Type" );
            }

            GC.KeepAlive( this );
            return result;
        }

        protected override Family loadLineFamilyFromDisk()
        {
            // Called inside the base command's transaction when no family in the project passes
            // isSupportedLineType; its result is the only family offered to the user.
            return CRevModellingUtil.family( m_document, "Wire Line" );
        }

        protected static string m_VmId;
    }
}
