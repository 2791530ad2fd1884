/*
 * Lists the document's non-template plan, section, elevation, detail and 3D views as tickable
 * items, and ticks those whose ids were in the previous selection. It also offers the three detail
 * levels with Coarse chosen. Each view item carries the view's id as a long, and each detail level
 * item carries its enum value as a long.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// View model of the LOD selection: the project's views, ticked as they were last time, and the
    /// level of detail to give the ticked ones.
    /// </summary>
    internal class LodSelectionVM : WindowVM
    {
        public LodSelectionVM(Document doc, CRevLODViewSelections previous)
        {
            // A null previous selection, or one without views, leaves every view unticked.
            HashSet<long> ticked = new HashSet<long>(previous?.SelectedViews?.Select(v => v.Id) ?? Enumerable.Empty<long>());
            Views = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>()
                .Where(v => !v.IsTemplate && Array.IndexOf(sm_viewTypes, v.ViewType) >= 0)
                .Select(v => new SimpleItemVM(v.Name, v.Id.Value) { Text2 = v.ViewType.ToString(), IsSelected = ticked.Contains(v.Id.Value) })
                .ToList();
            Views.Sort();
            DetailLevels = new[] { ViewDetailLevel.Coarse, ViewDetailLevel.Medium, ViewDetailLevel.Fine }
                .Select(l => new SimpleItemVM(l.ToString(), (long)l)).ToList();
            // The detail level always starts at Coarse; the previous selection only restores the
            // view ticks.
            SelectedDetailLevel = DetailLevels[0];
        }

        public List<SimpleItemVM> Views { get; private set; }

        public List<SimpleItemVM> DetailLevels { get; private set; }

        public SimpleItemVM SelectedDetailLevel { get => PropertyValue(() => SelectedDetailLevel); set => SetPropertyValue(() => SelectedDetailLevel, value); }

        /// <summary>
        /// Views of any other type, such as sheets, schedules or drafting views, are left out of
        /// the list.
        /// </summary>
        private static readonly ViewType[] sm_viewTypes = { ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Section, ViewType.Elevation, ViewType.Detail, ViewType.ThreeD };
    }
}
