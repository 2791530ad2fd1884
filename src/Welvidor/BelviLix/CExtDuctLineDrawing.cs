/*
 * Duct variant of the line-drawing command. The base command passes isSupportedLineType as a
 * filter over the project's families. When no family passes, it calls loadLineFamilyFromDisk
 * inside its own transaction. It then calls showWindow so the user can choose a type before lines
 * are drawn. The chosen symbol is stored only when the dialog succeeds; otherwise the base command
 * stops without drawing.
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
    //! Command for duct line drawing
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_multi_ductline_drawing )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( true )]
    public class CExtDuctLineDrawing : CExtLineDrawing
    {
        /// <summary>
        /// Runs once for this type before its first use, so every instance of this command passes
        /// the same window id for the life of the process, and a new process gets a new one.
        /// </summary>
        static CExtDuctLineDrawing()
        {
            Guid asmGuid = Guid.NewGuid();

            m_VmId = asmGuid.ToString();
        }

        protected override bool showWindow( LineDrawingWindow lineDrawingWnd, List< Family > families )
        {
            CRevDuctLineDrawingVM ductLineDrawingVM = new CRevDuctLineDrawingVM( m_document, families );
            // The view model is built over the candidate families, and the type-wide id from the
            // static constructor goes with it; the boolean result decides whether a selection is
            // read back.
            bool dialogOk = WindowManager.Instance.ShowWindow( lineDrawingWnd, ductLineDrawingVM, m_VmId, true );
            if( dialogOk )
            {
                m_selectedFamilySymbol = ductLineDrawingVM.selectedFamilySymbol;
            }
            GC.KeepAlive( this );
            return dialogOk;
        }

        protected override bool isSupportedLineType( FamilySymbol fs )
        {
            bool result = false;
            // The parameter wrapper is disposed before returning; a symbol counts as a duct line
            // type only by having a parameter of this exact name, whatever its value.
            using( CElementParameters fsParams = new CElementParameters( fs ) )
            {
                result = fsParams.paramExists( "Duct Line Type" );
            }

            GC.KeepAlive( this );
            return result;
        }

        protected override Family loadLineFamilyFromDisk()
        {
            // Reached only when no project family passes isSupportedLineType, and inside the base
            // command's open transaction; the returned family becomes the single entry offered to
            // the user.
            return CRevModellingUtil.family( m_document, "Duct Line" );
        }

        protected static string m_VmId;
    }
}
