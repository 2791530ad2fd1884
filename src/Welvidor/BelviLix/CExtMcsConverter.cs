// ******************************** Class CExtMcsConverter *********************************
// Class to create a McsConverter command
// *****************************************************************************************
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviLixConvertCommonData;
using FenroRia;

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
        /// <summary>
        /// Makes the segments of the MCS file beside the project (the converter's segments, see
        /// RevitMEPSegment.read) into ducts, pipes, flexible ones, cable trays and conduits: each of
        /// the Revit type of its name in its category (else the first), on the highest level not
        /// above its start.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The MCS file is looked for beside the project; without it a message is shown and no
            // transaction starts.
            string file = m_rdocument.fileBeside(".mcs");
            if (!File.Exists(file))
            {
                TaskDialog.Show("BelviLix", "There is no MCS file to convert: " + file + ".");
                return false;
            }
            List<RevitMEPSegment> segments = RevitMEPSegment.read(file);
            // Levels are sorted by rising elevation, which the LastOrDefault at 1230 needs in
            // order to find the highest level not above a segment.
            List<Level> levels = new FilteredElementCollector(m_document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
            // At least one level is needed because every created curve is placed on a level.
            if (levels.Count == 0)
            {
                TaskDialog.Show("BelviLix", "The project has no level for the converted segments.");
                return false;
            }
            int converted = 0;
            // All segments are created in one transaction, which is committed even when none of
            // them converted.
            using (Transaction t = new Transaction(m_document, "MCS Converter"))
            {
                t.Start();
                foreach (RevitMEPSegment segment in segments)
                {
                    Type typeClass;
                    // A category missing from sm_typeClasses gives an empty type list, so that
                    // segment gets no type and is skipped.
                    List<ElementType> types = sm_typeClasses.TryGetValue(segment.RevitCateGroup, out typeClass)
                        ? new FilteredElementCollector(m_document).OfClass(typeClass).Cast<ElementType>().ToList() : new List<ElementType>();
                    // A type whose name equals the segment's type name is preferred; otherwise the
                    // first type of that class is used.
                    ElementType type = types.FirstOrDefault(candidate => candidate.Name == segment.TypeName) ?? types.FirstOrDefault();
                    // For levels at 0, 10 and 20 feet, a start Z of 12 picks the 10 level; a start
                    // below every level falls back to the lowest one, and the 1e-9 tolerance lets
                    // a start exactly on a level pick that level.
                    Level level = levels.LastOrDefault(l => l.Elevation <= segment.StartPoint.Z + 1e-9) ?? levels[0];
                    // A segment counts as converted only when CreateMEPCurve returns a curve.
                    if (type != null && RevitMEPCurve.CreateMEPCurve(m_document, segment, ElementId.InvalidElementId, type.Id, level.Id) != null)
                    {
                        converted++;
                    }
                }
                t.Commit();
            }
            TaskDialog.Show("BelviLix", converted + " of " + segments.Count + " segments converted from " + file + ".");
            // Returns false when no segment converted, even though the transaction was committed.
            return converted > 0;
        }

        /// <summary>
        /// Maps each converter category group to the Revit element type class that the collector at
        /// 1227 searches.
        /// </summary>
        private static readonly Dictionary<EnumRevitCategory, Type> sm_typeClasses = new Dictionary<EnumRevitCategory, Type>
        {
            [EnumRevitCategory.RCG_MechanicalDuct] = typeof(Autodesk.Revit.DB.Mechanical.DuctType),
            [EnumRevitCategory.RCG_MechanicalFlexDuct] = typeof(Autodesk.Revit.DB.Mechanical.FlexDuctType),
            [EnumRevitCategory.RCG_PlumbingPipe] = typeof(Autodesk.Revit.DB.Plumbing.PipeType),
            [EnumRevitCategory.RCG_PlumbingFlexPipe] = typeof(Autodesk.Revit.DB.Plumbing.FlexPipeType),
            [EnumRevitCategory.RCG_ElectricalTray] = typeof(Autodesk.Revit.DB.Electrical.CableTrayType),
            [EnumRevitCategory.RCG_ElectricalConduit] = typeof(Autodesk.Revit.DB.Electrical.ConduitType)
        };
    }
}
