using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Welvidor.BelviLix.Electrical.Element;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// The export to EKlimax: an XML file with an item for each piece of electrical equipment and
    /// each device of the range, named by its mark (its part number) or by the name prefix and a
    /// running number, with its category, family, type, level, panel and circuit.
    /// </summary>
    public static class EKlimaxExport
    {
        /// <summary>
        /// The electrical equipment and devices of the range: with range 1 the selected ones, else
        /// all of the project's, by id.
        /// </summary>
        internal static List<FamilyInstance> elements(Document doc, ICollection<ElementId> selection, int range)
        {
            IEnumerable<FamilyInstance> all = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(i => i.Category != null && sm_categories.Any(c => (long)c == i.Category.Id.Value));
            return all.Where(i => range != 1 || selection.Contains(i.Id)).OrderBy(i => i.Id.Value).ToList();
        }

        /// <summary>
        /// Writes the items of the elements to the file.
        /// </summary>
        internal static void write(string file, IList<FamilyInstance> elements, string namePrefix, bool usePartNumbers)
        {
            XElement root = new XElement("EKlimax");
            for (int i = 0; i < elements.Count; i++)
            {
                FamilyInstance element = elements[i];
                ElectricalSystem circuit = new ElectricalDevice(element).Circuit;
                FamilyInstance panel = circuit?.BaseEquipment as FamilyInstance;
                root.Add(new XElement("Item",
                    new XAttribute("Name", usePartNumbers ? element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? string.Empty : namePrefix + (i + 1)),
                    new XAttribute("Category", element.Category.Name),
                    new XAttribute("Family", element.Symbol?.FamilyName ?? string.Empty),
                    new XAttribute("Type", element.Symbol?.Name ?? string.Empty),
                    new XAttribute("Level", (element.Document.GetElement(element.LevelId) as Level)?.Name ?? string.Empty),
                    new XAttribute("Panel", panel == null ? string.Empty : new ElectricalPanel(panel).Name),
                    new XAttribute("Circuit", circuit == null ? string.Empty : circuit.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER)?.AsString() ?? circuit.Name)));
            }
            new XDocument(root).Save(file);
        }

        private static readonly BuiltInCategory[] sm_categories =
        {
            BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_LightingFixtures,
            BuiltInCategory.OST_LightingDevices, BuiltInCategory.OST_FireAlarmDevices, BuiltInCategory.OST_DataDevices,
            BuiltInCategory.OST_CommunicationDevices, BuiltInCategory.OST_SecurityDevices, BuiltInCategory.OST_NurseCallDevices,
            BuiltInCategory.OST_TelephoneDevices
        };
    }
}
