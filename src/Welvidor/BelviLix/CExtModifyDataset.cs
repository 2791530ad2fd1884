// ******************************** Class CExtModifyDataset ********************************
// Class to create a ModifyDataset command
// *****************************************************************************************
using System;
using System.Runtime.InteropServices;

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
using Welvidor.BelviLix.Con;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Manual transaction mode and no command data in journals; the ARev attributes skip view
    /// checking and ask for the section condition and condition set property arrays, the dataset
    /// and a dataset save.
    /// </summary>
    [ARevIgnoreViewChecking(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [CommandId(CommandId.ModifyDataset)]
    [ARevPropertyArray(PropertyArrayId.SectionConditions, PropertyArrayId.ConditionSets)]
    [ARevDatasetSaveDemand(true, 21020)]
    [ARevDatasetDemand(true)]
    public class CExtModifyDataset : CExtBaseCommand
    {
        #region Proptected methods
        /// <summary>
        /// Applies the project's dataset first to CRevBOM, then to the legend tool, then refreshes
        /// the schematic installation window. No step reports failure, so the result is true
        /// whenever no exception is thrown.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private protected override unsafe bool performCommandTasks() {
            CRevBOM.updateDataset(m_document, m_rdocument.datasetProject());
            // The legend update gets only the dataset, not the document.
            CExtLegendTool.updateDataset(m_rdocument.datasetProject());

            // The window refresh runs only after both dataset updates have been made.
            SchematicInstallation.UpdateWindow(m_uiApplication);
            GC.KeepAlive(this);
            return true;
        }
        #endregion
    }
}
