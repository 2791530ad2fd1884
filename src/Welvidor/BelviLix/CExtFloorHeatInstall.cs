// ******************************** Class CExtFloorHeatInstall ********************************
// Class to create floor heat circuit
// ********************************************************************************************
using System;
using System.Windows;
using System.Collections.Generic;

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

namespace Welvidor.BelviLix
{
    [ARevDatasetDemand(true)]
    [ARevViewWorkPlane(true)]
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Automatic)]
    [ARevValidViewType(ViewType.FloorPlan, ViewType.CeilingPlan)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_FlexPipeCurves, BuiltInCategory.OST_MechanicalEquipment)]
    [CommandId(CommandId.FloorHeatInstall)]
    public unsafe partial class CExtFloorHeatInstall : CExtBaseCommand
    {
        /// <summary>
        /// The three native pointers below are owned by this command: finishCommand frees each with
        /// its type's delete and then sets it back to null.
        /// </summary>
        private CGmPointArray* m_areaPoints_mm;
        private CGmCoordSystem* m_viewCs;
        private CMrvFloorHeatCircuit* m_circuit;
        private CRevFloorHeatManifold m_fhPointData;
        /// <summary>
        /// finishCommand closes this window, clears its DataContext, disposes it and nulls the
        /// field.
        /// </summary>
        private ToolWindow m_toolWnd;
        /// <summary>
        /// Set true when the selection mode changes and false when the user closes the window; both
        /// handlers send Esc to Revit, so this flag is what tells those two cancellations apart.
        /// </summary>
        private bool m_selModeChange;

        /// <summary>
        /// Every release is guarded by a null check and followed by nulling, so a repeated call
        /// finds nothing left and frees nothing twice.
        /// </summary>
        private protected override void finishCommand() {
            if (m_areaPoints_mm != null) {
                CGmPointArray.delete(m_areaPoints_mm);
                m_areaPoints_mm = null;
            }
            if (m_circuit != null) {
                CMrvFloorHeatCircuit.delete(m_circuit);
                m_circuit = null;
            }
            if (m_viewCs != null) {
                CGmCoordSystem.delete(m_viewCs);
                m_viewCs = null;
            }
            if (null != m_toolWnd) {
                // The window is closed first, then its DataContext is cleared so the closed window
                // no longer holds its view model.
                m_toolWnd.Close();
                m_toolWnd.DataContext = null;
                (m_toolWnd as IDisposable)?.Dispose();
                m_toolWnd = null;
            }
        }

        // ************************************* updateInstallationCodes ************************************
        // Purpose: set the defaule installation codes for input elements
        // Inputs:  elements = list of elements to be updated
        // Outputs: return value = installation success as enum type RgType.InstallationResult
        // **************************************************************************************************
        private unsafe void updateInstallationCodes(List<Element> elements) {
            // Writes the circuit's installation tool code and system type code into shared
            // parameters of each element; m_circuit must be set, and every element gets the same
            // two values because they come only from m_circuit. An empty list changes nothing.
            CRevElement revElement = null;
            string installationTool = null;
            string systemType = null;
            foreach (var elem in elements) {
                revElement = new CRevElement(elem);
                // Update installation tool code
                installationTool = mrvStringToStringEx(CMrvFHCircuits.code(m_circuit));
                revElement.Parameters.setValue(CSharedParamId.ParamInstToolCode, installationTool);
                // Update system type
                systemType = mrvStringToStringEx(CMrvFHCircuits.systemType(m_circuit));
                revElement.Parameters.setValue(CSharedParamId.ParamSystemTypesCode, systemType);                
            }
            GC.KeepAlive(this);
        }

        // ************************************* drawFlexPipe ***********************************************
        // Purpose: draw FlexPipe including its style.
        // Inputs:  pipeType = Type of the FlexPipe to be drawn
        //          pointList = Pipe's coordinate points
        // Outputs: return value = Drawn FlexPipe
        // **************************************************************************************************
        private unsafe FlexPipe drawFlexPipe(FlexPipeType pipeType, List<XYZ> pointList) {
            // Returns null when Revit makes no pipe, and in that case sets nothing on it.
            FlexPipe flexPipe = null;
            flexPipe = m_document.Create.NewFlexPipe(pointList, pipeType);
            if (flexPipe != null) {
                // The pipe takes the level of the active view.
                flexPipe.ReferenceLevel = m_uiDocument.Document.ActiveView.GenLevel;
                using (CElementParameters prms = new CElementParameters(flexPipe)) {
                    // The circuit's floor thickness becomes the bottom elevation in millimetres;
                    // e.g. a 70 mm thickness gives a 70 mm bottom elevation.
                    prms.setValue(BuiltInParameter.RBS_SYSTEM_BOTTOM_ELEVATION_PARAM, CMrvFHCircuits.floorThickness_mm(m_circuit), UnitTypeId.Millimeters);
                }
            }
            GC.KeepAlive(this);
            return flexPipe;
        }

        // ********************************* onSelectionModeChange **************************************
        // Purpose: By-pass KeyDown event handling when selection mode change
        // **********************************************************************************************
        private void onSelectionModeChange(object param) {
            // The flag is set before Esc, so it is already true when the pending pick is
            // cancelled; focus then goes back to Revit for the next pick.
            m_selModeChange = true;
            CRevUtil.sendEscToRevit();
            CRevUtil.setFocusToRevit();
            GC.KeepAlive(this);
        }

        // ********************************* onUserClose ************************************************
        // Purpose: Handle user window closing event due to user pressed X on dialog
        // **********************************************************************************************
        private void onUserClose(object param) {
            // No user selection made
            this.m_selModeChange = false;
            // Esc cancels the pending pick; with the flag false, this cancellation counts as the
            // user closing rather than a mode change.
            CRevUtil.sendEscToRevit();
            GC.KeepAlive(this);
        }

    }
}
