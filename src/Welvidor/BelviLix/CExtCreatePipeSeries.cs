// ******************************** Class CExtCreatePipeSeries ********************************
// Class to create a series of pipes on the current floor plan
// ********************************************************************************************
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Welvidor.BelviLix.SelectionBox;
using Welvidor.BelviLix.Feature.Core.IFC;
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
using System.Collections;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command, and journaling
    /// keeps no command data; the ARev attributes list the pipe, flex pipe and pipe fitting
    /// categories and set a dataset demand.
    /// </summary>
    [ARevVirtualDbCategories(BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_FlexPipeCurves, BuiltInCategory.OST_PipeFitting)]
    [ARevDatasetDemand(true)]
    [Journaling(JournalingMode.NoCommandData)]
    [CommandId(CommandId.PipeSeries)]
    [Transaction(TransactionMode.Manual)]
    public class CExtCreatePipeSeries : CExtBaseCommand
    {
        /// <summary>
        /// Makes the pipe types of the dataset's pipe series that the project lacks, and gives
        /// their segments the sizes they lack.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The text "Pipe" picks the series; the sewer command calls the same helper with
            // "Sewer".
            return CRevSeries.create(m_rdocument, "Pipe");
        }

        /// <summary>
        /// Static test of whether a segment offers a nominal size that matches a diameter given in
        /// internal units (feet); both sides are compared in millimetres.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool hasSize(PipeSegment segment, double diameter) {
            // Converted once, outside the loop; e.g. 0.0656168 ft becomes about 20 mm.
            double diameter_ = UnitUtils.ConvertFromInternalUnits(diameter, UnitTypeId.Millimeters);
            using (IEnumerator<MEPSize> enumerator = segment.GetSizes().GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    MEPSize mEPSize = enumerator.Current;
                    double diameter_2 = UnitUtils.ConvertFromInternalUnits(mEPSize.NominalDiameter, UnitTypeId.Millimeters);
                    // A 0.0001 mm tolerance absorbs conversion rounding: a size of 20.00003 mm
                    // matches a 20 mm diameter, while one of 20.001 mm does not.
                    if (Math.Abs(diameter_2 - diameter_) < 0.0001) {
                        return true;
                    }
                }
                // Reached when no size is within tolerance, including a segment with no sizes at
                // all.
                return false;
            }
        }
    }
}
