/*
 * Revit command that builds the paths of an AHU family file and a report template, both in the
 * plugin assembly's folder, and opens a GenericAHUDirector dialog. The dialog gets the active UI
 * document, the template path and an ExternalEventHelper, and Revit's main window handle is passed
 * to its showDialog call. The command returns Succeeded whatever the dialog reports.
 */
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using BelviLix.Plugins.Features1.UI;
using NorroVan.Utils;
using System.Diagnostics;

namespace NorroVan
{
    [Transaction(TransactionMode.Manual)]
    public class GenericAHU : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData revit,
          ref string message,
          ElementSet elements)
        {
            UIApplication app = revit.Application;
            UIDocument uidoc = app.ActiveUIDocument;
            Document doc = uidoc.Document;

            // The assembly folder has no trailing separator, so a backslash is appended before the
            // file name.
            string filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            filepath = filepath + "MC Generic AHU.rfa";

            string reportpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            reportpath = reportpath + "GAHU Report Template.xlsx";

            // The helper wraps the running UIApplication so the dialog can get work back into
            // Revit's API context.
            ExternalEventHelper eventHelper = new ExternalEventHelper(app);
            IntPtr revitMainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;

            GenericAHUDirector dialog = new GenericAHUDirector(uidoc, reportpath, eventHelper);

            var ok = dialog.showDialog(revitMainWindowHandle);

            // The dialog's return value does not affect the result given back to Revit.
            return Result.Succeeded;
        }
    }
}
