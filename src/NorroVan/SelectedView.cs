/*
 * Revit command that gathers every non-template view in the active document and shows them in a
 * modal WinSelectedViews window. The window is bound to a SelectedViewVm whose list holds those
 * views and whose selection starts on the first one. The command reports Succeeded whatever the
 * user picks.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI;
using NorroVan.Utils;
using System.Diagnostics;
using NorroVan.Views;
using System.Linq;
using System.Collections.Generic;


namespace NorroVan
{
    [Transaction(TransactionMode.Manual)]
    public class SelectedView: IExternalCommand
    {
        public Result Execute(
          ExternalCommandData revit,
          ref string message,
          ElementSet elements)
        {
            UIApplication app = revit.Application;
            UIDocument uiDoc = app.ActiveUIDocument;
            Document doc = uiDoc.Document;
            IntPtr RevitMainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;

            // Takes only placed view instances from the Views category, leaving out element types.
            FilteredElementCollector collector = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Views)
                .WhereElementIsNotElementType();

            // Keeps only elements that really are View objects and drops view templates, so every
            // entry is a view the user can open.
            List<Autodesk.Revit.DB.View> views = collector.ToElements().OfType<Autodesk.Revit.DB.View>().Where(t => !t.IsTemplate).ToList();

            SelectedViewVm vm = new SelectedViewVm();
            // With no views, FirstOrDefault gives null and the window opens with nothing selected.
            vm.SelectedView = views.FirstOrDefault();
            vm.Views = views;

            WinSelectedViews win = new WinSelectedViews();
            win.DataContext = vm;
            // ShowDialog blocks until the window closes, so the command ends only after the user
            // is done.
            win.ShowDialog();

            return Result.Succeeded;
        }
    }
}
