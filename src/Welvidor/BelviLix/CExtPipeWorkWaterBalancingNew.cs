// ******************************** Class CExtPipeWorkWaterBalancingNew ********************************
// Class to create a PipeWorkWaterBalancing command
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
    /// Like the sizing command, but the ARev attributes ask for climate and systems as virtual
    /// content; there is no dataset demand, transactions are manual and journals keep no command
    /// data.
    /// </summary>
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [ARevVirtualDbContentId(VirtualDataContentId.Climate, VirtualDataContentId.Systems)]
    [CommandId(CommandId.PipeWorkWaterBalancingNew)]
    [ARevDatasetDemand(false)]
    public class CExtPipeWorkWaterBalancingNew : CExtBaseCommand
    {
        /// <summary>
        /// Runs the balancing through CalculationsCommon with CRevPipeWorkWaterBalancing as its
        /// type argument, and Do's bool becomes the command's result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private protected override bool performCommandTasks() {
            CalculationsCommon<CRevPipeWorkWaterBalancing> calcImpl = null;
            // The helper is built from the UI application alone, with no document or selection
            // passed in.
            calcImpl = new CalculationsCommon<CRevPipeWorkWaterBalancing>(m_uiApplication);
            bool result = calcImpl.Do();
            // GC.KeepAlive(this) keeps this command reachable until Do has returned.
            GC.KeepAlive(this);
            return result;
        }
    }
}
