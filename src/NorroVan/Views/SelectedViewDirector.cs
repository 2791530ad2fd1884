/*
 * Switches the active Revit view to one of the given view types. Nothing happens if the active
 * view already matches. Otherwise every non-template view of those types is listed, sorted by
 * "sheet number: name" with the comparer given, and shown in a selection dialog with the first
 * view preselected. The chosen view becomes active only when the dialog returns true and a view is
 * selected.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.Plugins.Features1.UI.Views;
using BelviLix.Plugins.Features1.UI.Views.Behavior;
using System.Windows;

namespace NorroVan.Views
{
    internal class SelectedViewDirector
    {
        UIDocument _uiDoc;
        Document _doc;

        public SelectedViewDirector(UIDocument uiDoc)
        {
            this._uiDoc = uiDoc;
            this._doc = uiDoc.Document;
        }

        public void Execute(List<ViewType> viewTypes, Window owner)
        {
            Predicate<View> isMatchView = v => viewTypes.Any(t => t == v?.ViewType);

            if (isMatchView(_uiDoc.ActiveView))
            {
                return;
            }

            FilteredElementCollector collector = new FilteredElementCollector(_doc).OfCategory(BuiltInCategory.OST_Views).WhereElementIsNotElementType();
            
            List<View> views = collector.ToElements().OfType<View>()
                .Where(t => !t.IsTemplate && (isMatchView?.Invoke(t) ?? false))
                .OrderBy(t => $"{t.get_Parameter(BuiltInParameter.VIEWER_SHEET_NUMBER).AsValueString()}: {t.Name}",new NaturalStringOrderComparer()).ToList();
            var vm = new SelectedViewVm();
            var win = new WinSelectedViews();
            vm.SelectedView = views.FirstOrDefault();
            vm.Views = views;
            win.Owner = owner;
            win.DataContext = vm;




            if (win.ShowDialog() == true && vm.SelectedView != null)
            {
                _uiDoc.ActiveView = vm.SelectedView;
            }

        }
    }
}
