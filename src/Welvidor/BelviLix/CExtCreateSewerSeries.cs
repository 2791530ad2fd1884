// ******************************** Class CExtCreateSewerSeries ********************************
// Class to create a series of sewer pipes on the current floor plan
// ********************************************************************************************
using System.Windows;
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
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Sewer series loads only pipe curves and pipe fittings. Unlike the pipe series command, it
    /// does not load flex pipe categories.
    /// </summary>
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [ARevDatasetDemand(true)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting)]
    [CommandId(CommandId.SewerSeries)]
    public class CExtCreateSewerSeries : CExtBaseCommand
    {
        /// <summary>
        /// Makes the pipe types of the dataset's sewer series that the project lacks, and gives
        /// their segments the sizes they lack.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            return CRevSeries.create(m_rdocument, "Sewer");
        }
    }
}
