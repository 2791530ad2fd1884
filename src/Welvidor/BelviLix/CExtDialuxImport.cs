// ******************************** Class CExtDialuxImport ***********************************
// Class to create a Dialux import command
// *******************************************************************************************
using System;
using System.Collections.Generic;
using System.IO;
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
    /// Manual transaction mode fits the command opening its own transaction below; the ARev
    /// attributes list floor and ceiling plans as valid views and ask for the dataset and a dataset
    /// save.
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
        /// <summary>
        /// Made anew from the .stf file on each run; it supplies both the type list and the
        /// luminaire list.
        /// </summary>
        private CRevDialuxImportFetcher m_fetcher;
        /// <summary>
        /// True uses the file coordinates as they are (identity transform); false maps them through
        /// the active project location's transform.
        /// </summary>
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
            // Tries orgName first, then orgName_0001, orgName_0002 and so on until the lookup
            // finds no symbol; e.g. if Downlight and Downlight_0001 exist, the result is
            // Downlight_0002, and past 9999 the number simply grows to five digits.
            while (sym != null) {
                int count = counter;
                uniqueName = orgName + "_" + count.ToString("0000");
                sym = ElementIter.FamilySymbol(m_document, BuiltInCategory.OST_LightingFixtures, uniqueName, orgName);
                counter = counter + 1;
            }
            // GC.KeepAlive(this) keeps the command object reachable up to this point; the same
            // call closes other methods here.
            GC.KeepAlive(this);
            return uniqueName;
        }

        /// <summary>
        /// A new lighting fixture type for the luminaire: a type of the family of its name, in a
        /// family of its own made from the add-in's DIALux luminaire family when there is none.
        /// </summary>
        private FamilySymbol createLuminaireType(string orgName, string manufacturer) {
            string uniqueName = buildUniqueLuminaireName(orgName);
            Family family = ElementIter.Family(m_document, orgName);
            FamilySymbol symbol;
            if (family == null) {
                string path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(CExtDialuxImport).Assembly.CodeBase).LocalPath), "Families", "DIALux Luminaire.rfa");
                // LoadFamily returns false when a family of that name is already in the project,
                // and here that becomes an exception that ends the import.
                if (!m_document.LoadFamily(path, out family)) {
                    throw new InvalidOperationException("The project has a family named DIALux Luminaire already.");
                }
                // Renaming frees the name DIALux Luminaire, so a later type with no family can
                // load the same file again in this transaction.
                family.Name = orgName;
                symbol = family.LookupSymbol();
                symbol.Name = uniqueName;
            }
            else {
                // An existing family keeps its types; the new type is a copy of one of them under
                // the unique name.
                symbol = (FamilySymbol)family.LookupSymbol().Duplicate(uniqueName);
            }
            // Set only when the type has a manufacturer parameter.
            symbol.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER)?.Set(manufacturer);
            return symbol;
        }
        #endregion

        /// <summary>
        /// Places the luminaires of the DIALux file beside the project (as DIALux Export writes it)
        /// on the active plan's level, each type as a new lighting fixture type; positions go from
        /// the file's coordinates to the project's through the project location, unless project
        /// north is used.
        /// </summary>
        private protected override bool performCommandTasks() {
            string file = m_rdocument.fileBeside(".stf");
            // Without the file the user is told so, and the command fails before any transaction
            // starts, leaving the model unchanged.
            if (!File.Exists(file)) {
                TaskDialog.Show("BelviLix", "There is no DIALux file to import: " + file + ".");
                return false;
            }
            m_fetcher = new CRevDialuxImportFetcher(file);
            // GenLevel is null for views without a level; then heights count from 0 and null is
            // passed as the level.
            Level level = m_document.ActiveView.GenLevel;
            Transform transform = m_useProjectNorth ? Transform.Identity : m_document.ActiveProjectLocation.GetTransform();
            Dictionary<string, FamilySymbol> symbols = new Dictionary<string, FamilySymbol>();
            int placed = 0;
            // One transaction holds all new types and instances; if anything throws, disposing the
            // uncommitted transaction rolls all of it back.
            using (Transaction t = new Transaction(m_document, "DIALux Import")) {
                t.Start();
                // Each type key in the file maps to a new symbol, even one no luminaire uses, and
                // the final message counts these.
                foreach (KeyValuePair<string, KeyValuePair<string, string>> type in m_fetcher.types()) {
                    symbols[type.Key] = createLuminaireType(type.Value.Key, type.Value.Value);
                }
                foreach (Tuple<string, XYZ, double> luminaire in m_fetcher.luminaires()) {
                    FamilySymbol symbol;
                    // A luminaire whose type key is not among the types is skipped and not
                    // counted.
                    if (!symbols.TryGetValue(luminaire.Item1, out symbol)) {
                        continue;
                    }
                    // Only X and Y go through the transform, in feet; e.g. (2, 3) m becomes about
                    // (6.562, 9.843) ft before OfPoint.
                    XYZ point = transform.OfPoint(new XYZ(feet(luminaire.Item2.X), feet(luminaire.Item2.Y), 0));
                    // Height ignores the transform: level elevation plus the file Z, e.g. 10 ft
                    // and 2.5 m give about 18.202 ft.
                    point = new XYZ(point.X, point.Y, (level?.Elevation ?? 0.0) + feet(luminaire.Item2.Z));
                    FamilyInstance instance = m_document.Create.NewFamilyInstance(point, symbol, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    // The file angle in degrees becomes a unit vector, OfVector applies only the
                    // transform's rotation, and Atan2 turns it back into an angle in the project
                    // plane; e.g. 90° with the identity gives (0, 1, 0) and a π/2 turn about the
                    // vertical through the point.
                    XYZ direction = transform.OfVector(new XYZ(Math.Cos(luminaire.Item3 * Math.PI / 180), Math.Sin(luminaire.Item3 * Math.PI / 180), 0));
                    ((LocationPoint)instance.Location).Rotate(Line.CreateBound(point, point + XYZ.BasisZ), Math.Atan2(direction.Y, direction.X));
                    placed++;
                }
                t.Commit();
            }
            TaskDialog.Show("BelviLix", placed + " luminaires of " + symbols.Count + " types imported from " + file + ".");
            return true;
        }

        /// <summary>
        /// Converts metres to Revit internal feet; 1 m gives about 3.28084.
        /// </summary>
        private static double feet(double metres) {
            return UnitUtils.ConvertToInternalUnits(metres, UnitTypeId.Meters);
        }
    }
}
