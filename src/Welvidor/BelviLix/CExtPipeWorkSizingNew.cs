// ******************************** Class CExtPipeWorkSizingNew ****************************************
// Class to create a command for Sizing calculation
// *****************************************************************************************************
using System;
using System.Windows;
using System.Runtime.InteropServices;

using Welvidor.BelviLix.SelectionBox;
using Welvidor.BelviLix.Feature.Core.IFC;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Models;
using Welvidor.BelviLix.Common.ErrorHandling;

using RevitCommonUtilsDotNet;
using Welvidor.BelviLix.UIAdapters;
using Welvidor.RevitCommonUtils;
using Welvidor.BelviLix.InstallationTools;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.Models.Common;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using Welvidor;
using static Welvidor.Mep.Revit.RgType;
using static MCREV.MrvGlobal;
using static MCREV.CRvtBomAdjust;

using Welvidor.BelviLix.Features.Calculation;
using Welvidor.BelviLix.Interop.Calculation;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Manual transaction mode and no command data in journals; the ARev attributes ask for
    /// calculation results and systems as virtual content and set no dataset demand.
    /// </summary>
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [ARevVirtualDbContentId(VirtualDataContentId.CalculationResults, VirtualDataContentId.Systems)]
    [CommandId(CommandId.PipeWorkSizingNew)]
    [ARevDatasetDemand(false)]
    public class CExtPipeWorkSizingNew : CExtBaseCommand
    {
        /// <summary>
        /// Delegates the whole sizing run to CalculationsCommon with CRevPipeWorkSizing as its type
        /// argument, and the command's result is whatever Do returns; the water balancing command
        /// has the same shape with another type argument.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private protected override bool performCommandTasks() {
            CalculationsCommon<CRevPipeWorkSizing> calcImpl = null;

            // The helper is built from the UI application, not from the document.
            calcImpl = new CalculationsCommon<CRevPipeWorkSizing>(m_uiApplication);
            bool result = calcImpl.Do();
            // GC.KeepAlive(this) keeps the command object reachable until the calculation has
            // returned.
            GC.KeepAlive(this);
            return result;
        }
    }
}
