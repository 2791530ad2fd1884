using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix.Developer
{
    /// <summary>
    /// The virtual database of a command: the project's elements of the categories the command
    /// names (ARevVirtualDbCategories), each with its parameters and the elements its connectors
    /// join, saved as XML for a developer to read.
    /// </summary>
    public static class CRevVirtualDb
    {
        /// <summary>
        /// The categories a command names, one by one or as a category group: the bits 4
        /// ventilation, 8 piping and 16 electrical.
        /// </summary>
        public static List<BuiltInCategory> categories(Type command)
        {
            ARevVirtualDbCategoriesAttribute attribute = command.GetCustomAttributes(typeof(ARevVirtualDbCategoriesAttribute), true).Cast<ARevVirtualDbCategoriesAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                return new List<BuiltInCategory>();
            }
            List<BuiltInCategory> categories = attribute.categories.ToList();
            foreach (KeyValuePair<int, BuiltInCategory[]> group in sm_categoryGroups.Where(g => (attribute.categoryGroup & g.Key) != 0))
            {
                categories.AddRange(group.Value);
            }
            return categories.Distinct().ToList();
        }

        /// <summary>
        /// Saves the virtual database of the command beside the project's file (in the temporary
        /// folder when the project was never saved) and returns the file's path.
        /// </summary>
        public static String save(Document document, Type command)
        {
            List<BuiltInCategory> categories = CRevVirtualDb.categories(command);
            XElement root = new XElement("VirtualDb", new XAttribute("project", document.Title));
            foreach (Element element in new FilteredElementCollector(document).WhereElementIsNotElementType()
                .Where(e => !(e is Family) && e.Category != null && categories.Contains(e.Category.BuiltInCategory)))
            {
                XElement item = new XElement("Element", new XAttribute("id", element.Id.Value), new XAttribute("category", element.Category.BuiltInCategory),
                    new XAttribute("name", element.Name), new XAttribute("type", document.GetElement(element.GetTypeId())?.Name ?? ""));
                foreach (Parameter parameter in element.Parameters.Cast<Parameter>().Where(p => p.HasValue).OrderBy(p => p.Definition.Name))
                {
                    item.Add(new XElement("Parameter", new XAttribute("name", parameter.Definition.Name), new XAttribute("value", parameter.AsValueString() ?? "")));
                }
                foreach (Connector connector in ChangeSegmentOffsetElements.connectorsOf(element))
                {
                    item.Add(new XElement("Connector", new XAttribute("domain", connector.Domain),
                        new XAttribute("joins", String.Join(" ", connector.AllRefs.Cast<Connector>().Select(c => c.Owner.Id.Value)))));
                }
                root.Add(item);
            }
            String folder = String.IsNullOrEmpty(document.PathName) ? Path.GetTempPath() : Path.GetDirectoryName(document.PathName);
            String file = Path.Combine(folder, document.Title + ".vdb.xml");
            new XDocument(root).Save(file);
            return file;
        }

        private static readonly Dictionary<int, BuiltInCategory[]> sm_categoryGroups = new Dictionary<int, BuiltInCategory[]>
        {
            [4] = new[] { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_FlexDuctCurves, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory,
                BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_MechanicalEquipment },
            [8] = new[] { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_FlexPipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory,
                BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_MechanicalEquipment },
            [16] = new[] { BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting,
                BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_LightingDevices }
        };
    }
}
