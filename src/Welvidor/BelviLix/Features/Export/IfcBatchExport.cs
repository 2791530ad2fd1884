using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Features.Export
{
    /// <summary>
    /// The IFC batch export; its attributes are the environment demands of the command that starts it.
    /// </summary>
    public class IfcBatchExport
    {
        /// <summary>
        /// Exports each model file to IFC, as the file of its name with ".ifc" beside it; before and
        /// after are told each document around its export.
        /// </summary>
        public static List<String> export(Autodesk.Revit.ApplicationServices.Application application, List<String> files, Action<Document> before, Action<Document> after)
        {
            return Command.Batch.BatchUtils.forEachDocument(application, files, document =>
            {
                before(document);
                using (Transaction t = new Transaction(document, "IFC Export"))
                {
                    // Revit exports to IFC in a transaction, and nothing of the export stays in the model.
                    t.Start();
                    document.Export(Path.GetDirectoryName(document.PathName), document.Title + ".ifc", new IFCExportOptions());
                    t.RollBack();
                }
                after(document);
                return "exported to " + document.Title + ".ifc";
            });
        }
    }
}
