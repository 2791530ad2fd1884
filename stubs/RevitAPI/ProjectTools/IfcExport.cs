// Revit's stand-in: exporting a document to IFC (Document.Export with IFCExportOptions). Revit's IFC exporter
// can't be had; this one writes a plain IFC4 file: the project and one entity per placed model element (no lines,
// rooms or spaces), of the class its type's IFC_EXPORT_ELEMENT_TYPE_AS names (without "Type"), else
// IfcBuildingElementProxy.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.Revit.DB
{
    public partial class IFCExportOptions
    {
    }

    public partial class Document
    {
        /// <summary>Writes the document as the IFC file name (".ifc" added when missing) in the folder.</summary>
        public bool Export(string folder, string name, IFCExportOptions options)
        {
            if (!Directory.Exists(folder)) throw new Exceptions.ArgumentException("The folder does not exist: " + folder);
            StringBuilder data = new StringBuilder();
            int n = 1;
            data.AppendLine($"#{n++}=IFCPROJECT('{ifcGuid(Title)}',$,{ifcText(Title)},$,$,$,$,$,$);");
            foreach (Element e in m_elements.Values.Where(e => !(e is ElementType) && !(e is View) && !(e is CurveElement) && !(e is SpatialElement) && !e.ViewSpecific && e.Location != null && e.m_category != BuiltInCategory.INVALID))
            {
                string exportAs = GetElement(e.GetTypeId())?.get_Parameter(BuiltInParameter.IFC_EXPORT_ELEMENT_TYPE_AS)?.AsString();
                string entity = string.IsNullOrEmpty(exportAs) ? "IfcBuildingElementProxy" : exportAs.EndsWith("Type") ? exportAs.Substring(0, exportAs.Length - 4) : exportAs;
                string typeName = GetElement(e.GetTypeId())?.Name;
                data.AppendLine($"#{n++}={entity.ToUpperInvariant()}('{ifcGuid(e.UniqueId)}',$,{ifcText(e.Name)},$,{ifcText(typeName)},$,$,'{e.Id.Value}',$);");
            }
            string file = Path.Combine(folder, name.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase) ? name : name + ".ifc");
            File.WriteAllText(file, "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [ReferenceView]'),'2;1');\n"
                + $"FILE_NAME({ifcText(Path.GetFileName(file))},'{DateTime.Now:yyyy-MM-ddTHH:mm:ss}',(''),(''),'','Revit stand-in','');\n"
                + "FILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n" + data + "ENDSEC;\nEND-ISO-10303-21;\n");
            return true;
        }

        private static string ifcText(string text) => text == null ? "$" : "'" + text.Replace("'", "''") + "'";

        /// <summary>IFC's 22-character form of a GUID: its 128 bits in base 64, two bits first.</summary>
        private static string ifcGuid(string uniqueId)
        {
            Guid guid;
            if (uniqueId == null || uniqueId.Length < 36 || !Guid.TryParse(uniqueId.Substring(0, 36), out guid))
                using (MD5 md5 = MD5.Create()) guid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(uniqueId ?? "")));
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
            // 4 leading zero bits make 132, 22 digits of 6 bits.
            string bits = "0000" + string.Concat(guid.ToString("N").Select(h => Convert.ToString(Convert.ToInt32(h.ToString(), 16), 2).PadLeft(4, '0')));
            char[] chars = Enumerable.Range(0, 22).Select(i => digits[Convert.ToInt32(bits.Substring(i * 6, 6), 2)]).ToArray();
            return new string(chars);
        }
    }
}
