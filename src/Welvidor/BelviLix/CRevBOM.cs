using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A project's bill of materials. Its columns come from the project's dataset, the file BOM.txt
    /// in the dataset's folder: a column a line, a Revit property's name (TypeName, PartType,
    /// Manufacturer, Model, Description) or a shared parameter's GUID, then, after a tab, the
    /// column's title. Without the file the columns are the type name and the manufacturer.
    /// </summary>
    public static class CRevBOM
    {
        /// <summary>
        /// Reads the document's bill-of-materials columns from the dataset again.
        /// </summary>
        public static unsafe void updateDataset(Document document, CMrvProject* project)
        {
            sm_columns.Remove(document);
            sm_columns.Add(document, project == null ? sm_defaults.ToList() : readColumns(Path.Combine(CMrvProject.folder(project), "BOM.txt"), sm_defaults));
        }

        /// <summary>
        /// Writes the bill of materials of the document's elements of the categories beside the
        /// document's file, as comma-separated values, and returns the file's path.
        /// </summary>
        public static unsafe String export(Document document, CMrvProject* project, List<BuiltInCategory> categories)
        {
            List<MrvBOM.CBomProperty> columns;
            if (!sm_columns.TryGetValue(document, out columns))
            {
                updateDataset(document, project);
                sm_columns.TryGetValue(document, out columns);
            }
            CreateBom bom = new CreateBom(columns);
            foreach (Element element in new FilteredElementCollector(document).WhereElementIsNotElementType()
                .Where(e => !(e is Family) && e.Category != null && categories.Contains(e.Category.BuiltInCategory)))
            {
                bom.add(element);
            }
            String file = CRevDocument.get(document).fileBeside(".bom.csv");
            File.WriteAllLines(file, bom.rows().Select(row => String.Join(",", row.Select(csvField))), Encoding.UTF8);
            return file;
        }

        /// <summary>
        /// The columns a dataset's settings file names, a line each; the defaults when the file is
        /// not there or names none.
        /// </summary>
        public static List<MrvBOM.CBomProperty> readColumns(String file, IEnumerable<MrvBOM.CBomProperty> defaults)
        {
            List<MrvBOM.CBomProperty> columns = File.Exists(file)
                ? File.ReadAllLines(file).Where(line => line.Trim().Length > 0).Select(MrvBOM.CBomProperty.parse).Where(column => column != null).ToList()
                : new List<MrvBOM.CBomProperty>();
            return columns.Count > 0 ? columns : defaults.ToList();
        }

        private static String csvField(String text)
        {
            return text.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        private static readonly MrvBOM.CBomProperty[] sm_defaults =
        {
            new MrvBOM.CBomProperty(new MrvProperty.CProperty(CRvtProperty.Id.TypeName), "Type"),
            new MrvBOM.CBomProperty(new MrvProperty.CProperty(CRvtProperty.Id.Manufacturer), "Manufacturer")
        };

        private static readonly ConditionalWeakTable<Document, List<MrvBOM.CBomProperty>> sm_columns = new ConditionalWeakTable<Document, List<MrvBOM.CBomProperty>>();
    }
}
