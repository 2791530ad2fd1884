/*
 * Opens the user-symbol management in Module1 for the dataset project of the active document,
 * passing the host window handle as a native pointer, and reports success whatever happens there.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using MCRUTILS;
using Welvidor.BelviLix.Command;
using RevitCommonUtils;
using Welvidor.RevitCommonUtils;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Manage user symbols command
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_user_symbol )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( true )]
    public class CExtManageUserSymbol : CExtBaseCommand
    {
        //! Executes the command. Perform all required command tasks here.
        private protected override unsafe bool performCommandTasks()
        {
            // Both values go to the native call as raw pointers: the project from the document
            // wrapper, and the window handle converted to HWND__*.
            CMrvProject* project = CRevDocument.get( m_document ).datasetProject();
            IntPtr h = BelviLixforRevit.instance.WindowHandle;

            Module1.ManageUserSymbols( project, (HWND__*)h.ToPointer() );

            GC.KeepAlive( this );
            // True is returned unconditionally, so the command never reports failure from here.
            return true;
        }

        //! Constructor
        public CExtManageUserSymbol()
        {
        }
    }
}
