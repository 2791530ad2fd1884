// ******************************** Class CExtResetNodeNumber *********************************
// ********************************************************************************************

using Welvidor;
using static MCREV.MrvGlobal;
using static MCREV.CRvtBomAdjust;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Models;
using Welvidor.BelviLix.Models.Common;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.InstallationTools;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Feature.Core.IFC;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.SelectionBox;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common.ErrorHandling;
using Welvidor.BelviLix.UIAdapters;
using Welvidor.RevitCommonUtils;
using RevitCommonUtilsDotNet;
using System.Windows;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// All behaviour comes from CExtNodeNumberCommon; this class only gives it the ResetNodeNumber
    /// command id, no dataset demand, manual transaction mode, which leaves transactions to the
    /// command's code, and no command data in journals. With an empty body, any change to the reset
    /// belongs in the base class or in these attributes.
    /// </summary>
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [CommandId(CommandId.ResetNodeNumber)]
    [ARevDatasetDemand(false)]
    public class CExtResetNodeNumber : CExtNodeNumberCommon
    {
    }
}
