using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Autodesk.Revit.DB;
using NorroVan.Models;
using NorroVan.Models.ViewManager;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// What the view manager's tabs and rows share: the project's templates, scope boxes, phases,
    /// view types and levels, the choices of the list columns and the column configuration.
    /// </summary>
    public static class StaticData
    {
        // Kept untyped, so that the class loads where WPF does not.
        private static object sm_mainWindow;

        public static string ConfigPath { get; set; }

        /// <summary>
        /// The open view manager window, whose resources hold the grids' cell styles.
        /// </summary>
        public static Window MainWindow
        {
            get => (Window)sm_mainWindow;
            set => sm_mainWindow = value;
        }

        /// <summary>
        /// The culture of Revit's user interface, in which the plug-ins' windows show.
        /// </summary>
        public static CultureInfo RevitCulture { get; set; } = CultureInfo.CurrentUICulture;

        public static List<SimpleItemData<View>> ViewTemplates { get; set; } = new List<SimpleItemData<View>>();

        public static List<SimpleItemData<Element>> ScopeBoxs { get; set; } = new List<SimpleItemData<Element>>();

        public static List<SimpleItemData<Phase>> Phases { get; set; } = new List<SimpleItemData<Phase>>();

        public static List<SimpleItemData<PhaseFilter>> PhaseFilters { get; set; } = new List<SimpleItemData<PhaseFilter>>();

        public static List<SimpleItemData<ViewFamilyType>> ViewTypes { get; set; } = new List<SimpleItemData<ViewFamilyType>>();

        public static List<Level> Levels { get; set; } = new List<Level>();

        public static List<ViewManagerConlumnInfo> AllColumnInfos { get; set; } = new List<ViewManagerConlumnInfo>();

        /// <summary>
        /// Revit's detail levels by their parameter value.
        /// </summary>
        public static List<SimpleItemData<int>> DetailLevel { get; } = items((1, "Coarse"), (2, "Medium"), (3, "Fine"));

        /// <summary>
        /// Revit's parts visibility by its parameter value.
        /// </summary>
        public static List<SimpleItemData<int>> PartVisibility { get; } = items((0, "Show Parts"), (1, "Show Original"), (2, "Show Both"));

        /// <summary>
        /// Revit's view disciplines by their parameter value.
        /// </summary>
        public static List<SimpleItemData<int>> Discipline { get; } = items(((int)ViewDiscipline.Architectural, "Architectural"), ((int)ViewDiscipline.Structural, "Structural"),
            ((int)ViewDiscipline.Mechanical, "Mechanical"), ((int)ViewDiscipline.Electrical, "Electrical"), ((int)ViewDiscipline.Plumbing, "Plumbing"), ((int)ViewDiscipline.Coordination, "Coordination"));

        private static List<SimpleItemData<int>> items(params (int value, string text)[] values)
        {
            List<SimpleItemData<int>> list = new List<SimpleItemData<int>>();
            foreach (var v in values)
            {
                list.Add(new SimpleItemData<int>(v.value) { Text1 = v.text });
            }
            return list;
        }
    }
}
