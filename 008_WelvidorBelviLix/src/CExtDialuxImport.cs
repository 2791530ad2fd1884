// ******************************** Class CExtDialuxImport ***********************************
// Class to create a Dialux import command
// *******************************************************************************************
using System;
using Welvidor;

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
using Autodesk.Revit.DB.Electrical;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Import works only in floor or ceiling plans and demands a dataset that may be saved.
    /// </summary>
    [ARevDatasetDemand(true)]
    [ARevDatasetSaveDemand(true, 28422)]
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Automatic)]
    [ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan)]
    [ARevVirtualDbCategories(8)]
    [CommandId(CommandId.DialuxImport)]
    public class CExtDialuxImport : CExtBaseCommand
    {
        private CRevDialuxImportFetcher m_fetcher;
        private bool m_useProjectNorth;

        #region Private methods
        // *************************************** buildUniqueLuminaireName *********************************
        // Purpose: Lookup the family symbol by name and create a unique name if needed
        // Inputs:  orgName = Luminaire name requested.
        // outputs: return value = Luminaire name with some unique identifier if needed.
        // **************************************************************************************************
        private string buildUniqueLuminaireName(string orgName) {
            string uniqueName = null;
            int counter = 1;

            uniqueName = orgName;
            var sym = ElementIter.FamilySymbol(m_document, BuiltInCategory.OST_LightingFixtures, orgName, orgName);
            // The loop ends only when a lookup returns null, so every name it checks must
            // eventually be free.
            while (sym != null) {
                int count = counter;
                // The counter is formatted as "0000", so names stay four digits up to 9999 and
                // then simply grow longer.
                uniqueName = orgName + "_" + count.ToString("0000");
                sym = ElementIter.FamilySymbol(m_document, BuiltInCategory.OST_LightingFixtures, uniqueName, orgName);
                counter = counter + 1;
            }
            GC.KeepAlive(this);
            return uniqueName;
        }
        #endregion
    }
}
