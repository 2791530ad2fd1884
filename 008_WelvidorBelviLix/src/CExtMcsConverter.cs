// ******************************** Class CExtMcsConverter *********************************
// Class to create a McsConverter command
// *****************************************************************************************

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
using Welvidor.BelviLix.GUI.Dialogs.Control.CheckDialogue;
using Welvidor.BelviLix.GUI.Views.Control.Converter;
using Welvidor.BelviLix.GUI.Views.ViewModel.Control.Converter;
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
using System.Windows;
using Welvidor.RevitAPI.Element;
using Welvidor.BelviLix.GUI.Dialogs.Control.Converter;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Runs in any view without a dataset. All of its behaviour comes from the base command.
    /// </summary>
    [ARevIgnoreViewChecking(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [CommandId(CommandId.McsConverter)]
    [ARevDatasetDemand(false)]
    public class CExtMcsConverter : CExtBaseCommand
    {
    }
}
