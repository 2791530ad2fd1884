/*
 * Revit command that starts the project wizard. It creates a ProjectWizardDirector for the active
 * UI document, then calls its Execute method with a new ExternalEventHelper bound to the running
 * application, and always reports Succeeded.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI;
using NorroVan.Utils;
using System.Diagnostics;

namespace NorroVan
{
    [Transaction(TransactionMode.Manual)]
    public class ProjectWizard : IExternalCommand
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

            // The director needs the UI document first; the event helper is supplied only when
            // Execute runs.
            ProjectWizardDirector director = new ProjectWizardDirector(uiDoc);
            ExternalEventHelper externalEventHelper = new ExternalEventHelper(app);
            director.Execute(externalEventHelper);
            return Result.Succeeded;
        }
    }
}
