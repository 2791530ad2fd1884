// ******************************** Class CExtAboutBelviLix ********************************
// Class to create an AboutBelviLix command
// ***************************************************************************************
using System.Runtime.InteropServices;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;

using RevitCommonUtilsDotNet;
using Welvidor.BelviLix.Common.ErrorHandling;
using Welvidor.BelviLix.UIAdapters;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    // AboutBelviLix command
    [ARevIgnoreViewChecking(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [CommandId(CommandId.AboutBelviLix)]
    public class CExtAboutBelviLix : IExternalCommand, IRevitCommand
    {
        /// <summary>
        /// Revit calls this entry point; Run's bool becomes Succeeded or Failed, and since Run
        /// returns true once the dialog closes, the command reports success however the user leaves
        /// the dialog.
        /// </summary>
        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            return Run() ? Result.Succeeded : Result.Failed;
        }

        /// <summary>
        /// The U1 marshalling hands the result to native callers as a one-byte boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Run() {
            // The using block disposes the modal dialog right after ShowDialog returns.
            using (CRevAboutDlg revAboutDlg = new CRevAboutDlg()) {
                revAboutDlg.ShowDialog();
            }
            return true;
        }
    }
}
