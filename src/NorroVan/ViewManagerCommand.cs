/*
 * Revit command that opens the view manager. It finds the folder holding the plugin assembly,
 * hands it and the active UI document to a ViewManagerDirector, then runs the director with an
 * ExternalEventHelper for the running application. It always reports Succeeded.
 */
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Interop;

using BelviLix.Plugins.Features1.UI;
using NorroVan.Utils;

using System.Diagnostics;

namespace NorroVan
{
    [Transaction(TransactionMode.Manual)]
    public class ViewManagerCommand : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData revit,
          ref string message,
          ElementSet elements)
        {
            UIApplication app = revit.Application;
            UIDocument uidoc = app.ActiveUIDocument;
            Document doc = uidoc.Document;
            // Unlike the AHU command, no trailing backslash is added, so the director gets the
            // bare folder path.
            string pluginDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            IntPtr RevitMainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            ViewManagerDirector viewManagerDirector = new ViewManagerDirector(uidoc, pluginDir);
            ExternalEventHelper exeternalEventHelp = new ExternalEventHelper(app);
            viewManagerDirector.Execute(exeternalEventHelp);
            return Result.Succeeded;
        }
    }
}
