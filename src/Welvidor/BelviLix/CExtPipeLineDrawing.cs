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
    //! Command for pipe line drawing
    [Journaling(JournalingMode.UsingCommandData)]
    [Transaction(TransactionMode.Manual)]    
    [CommandId( CommandId.cmd_multi_pipeline_drawing )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( true )]
    public class CExtPipeLineDrawing : CExtLineDrawing
    {
        static CExtPipeLineDrawing()
        {
            // A new id per process at type load keys the pipe line window state for this session
            // only.
            Guid asmGuid = Guid.NewGuid();

            m_VmId = asmGuid.ToString();
        }

        protected override bool showWindow( LineDrawingWindow lineDrawingWnd, List< Family > families )
        {
            CRevPipeLineDrawingVM pipeLineDrawingVM = new CRevPipeLineDrawingVM( m_document, families );
            // The selected symbol is updated only when the dialog returns true.
            bool dialogOk = WindowManager.Instance.ShowWindow( lineDrawingWnd, pipeLineDrawingVM, m_VmId, true );
            if( dialogOk )
            {
                m_selectedFamilySymbol = pipeLineDrawingVM.selectedFamilySymbol;
            }
            GC.KeepAlive( this );
            return dialogOk;
        }

        protected override bool isSupportedLineType( FamilySymbol fs )
        {
            bool result = false;
            using( CElementParameters fsParams = new CElementParameters( fs ) )
            {
                // Only symbols that carry this exact parameter name are treated as pipe line
                // types.
                result = fsParams.paramExists( "Pipe Line Type" );
            }

            GC.KeepAlive( this );
            return result;
        }

        protected override Family loadLineFamilyFromDisk()
        {
            return CRevModellingUtil.family( m_document, "Pipe Line" );
        }

        protected static string m_VmId;
    }
}
