using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The project's schematic settings: the parameter mappings between model elements and their
    /// symbols. Project Information keeps them in its schematic settings parameter, a line a
    /// mapping, its fields separated by tabs: the category ids (separated by commas), the model
    /// parameter's identifier and I or T (instance or type parameter), the schematic parameter's
    /// identifier and I or T, then 1 or 0 for copying from the model, summing group values and
    /// copying the value to the symbol group's elements.
    /// </summary>
    public static class CRevSchematicSettings
    {
        public static List<ParameterMapItemVM> read(Document document)
        {
            string text = "";
            CElementParameters.tryGetValue(document.ProjectInformation, CSharedParamId.PROJECT_SCHEMATIC_SETTINGS, ref text);
            List<ParameterMapItemVM> mappings = new List<ParameterMapItemVM>();
            foreach (string line in (text ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = line.TrimEnd('\r').Split('\t');
                if (f.Length < 8)
                {
                    continue;
                }
                List<SimpleItemVM> categories = f[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse)
                    .Select(id => (SimpleItemVM)new CRevCategoryItemVM(Category.GetCategory(document, new ElementId(id))?.Name ?? id.ToString(), id)).ToList();
                mappings.Add(new ParameterMapItemVM(categories, new CRevParameterItemVM(f[1], f[1], f[2] == "I"), new CRevParameterItemVM(f[3], f[3], f[4] == "I"),
                    f[6] == "1", f[7] == "1", f[5] == "1"));
            }
            return mappings;
        }

        /// <summary>
        /// Writes the mappings into Project Information in a transaction of its own; false, writing
        /// nothing, when the project lacks the schematic settings parameter.
        /// </summary>
        public static bool write(Document document, IEnumerable<ParameterMapItemVM> mappings)
        {
            Element info = document.ProjectInformation;
            if (info == null || info.LookupParameter(CParamDefs.name(CSharedParamId.PROJECT_SCHEMATIC_SETTINGS)) == null)
            {
                return false;
            }
            string text = string.Join("\n", mappings.Select(m => string.Join("\t", string.Join(",", m.Categories.Select(c => c.Id)),
                m.LocalParameter.IdentifierString, m.LocalParameter.IsInstance ? "I" : "T", m.RemoteParameter.IdentifierString, m.RemoteParameter.IsInstance ? "I" : "T",
                m.FromLocal ? "1" : "0", m.SumGroupValue ? "1" : "0", m.CopyValueToGroupElements ? "1" : "0")));
            using (Transaction t = new Transaction(document, "Schematic Settings"))
            using (CElementParameters parameters = new CElementParameters(info))
            {
                t.Start();
                parameters.setValue(CSharedParamId.PROJECT_SCHEMATIC_SETTINGS, text);
                t.Commit();
            }
            return true;
        }
    }
}
