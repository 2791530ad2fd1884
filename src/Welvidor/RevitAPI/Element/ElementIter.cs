using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitAPI.Element
{
    using Family = Autodesk.Revit.DB.Family;

    /// <summary>
    /// Finds elements of a document by name and category.
    /// </summary>
    public static class ElementIter
    {
        /// <summary>
        /// The type of the named family, or null.
        /// </summary>
        public static FamilySymbol FamilySymbol(Document document, string familyName, string typeName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.Family != null && s.Family.Name == familyName && s.Name == typeName);
        }

        /// <summary>
        /// The type of the category with the type name in the family of the family name, or null.
        /// </summary>
        public static FamilySymbol FamilySymbol(Document document, BuiltInCategory category, string typeName, string familyName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(category).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.Family != null && s.Family.Name == familyName && s.Name == typeName);
        }

        /// <summary>
        /// The named family, or null.
        /// </summary>
        public static Family Family(Document document, string familyName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == familyName);
        }

        /// <summary>
        /// The families of the category.
        /// </summary>
        public static List<Family> Families(Document document, BuiltInCategory category)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>()
                .Where(f => f.FamilyCategory != null && f.FamilyCategory.Id.Value == (long)category).ToList();
        }

        /// <summary>
        /// The first instance of the category whose family and type have these names, or null.
        /// </summary>
        public static FamilyInstance FamilyInstance(Document document, BuiltInCategory category, string familyName, string typeName)
        {
            return new FilteredElementCollector(document).OfCategory(category).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .FirstOrDefault(i => i.Symbol != null && i.Symbol.FamilyName == familyName && i.Symbol.Name == typeName);
        }

        /// <summary>
        /// The views of the category and view type that are not templates.
        /// </summary>
        public static List<View> ViewInstances(Document document, BuiltInCategory category, ViewType viewType)
        {
            return new FilteredElementCollector(document).OfCategory(category).OfClass(typeof(View)).Cast<View>()
                .Where(v => !v.IsTemplate && v.ViewType == viewType).ToList();
        }

        /// <summary>
        /// Each system type of the discipline (piping for plumbing, else ventilation) with the systems
        /// of that type; a type no system uses has an empty list.
        /// </summary>
        public static Dictionary<ElementId, List<MEPSystem>> MEPSystemsOfSystemTypeMapping(Document document, ViewDiscipline discipline)
        {
            bool piping = discipline == ViewDiscipline.Plumbing;
            Dictionary<ElementId, List<MEPSystem>> mapping = new FilteredElementCollector(document)
                .OfClass(piping ? typeof(PipingSystemType) : typeof(MechanicalSystemType)).ToElementIds()
                .ToDictionary(id => id, id => new List<MEPSystem>());
            foreach (MEPSystem system in new FilteredElementCollector(document).OfClass(piping ? typeof(PipingSystem) : typeof(MechanicalSystem)).Cast<MEPSystem>())
            {
                List<MEPSystem> systems;
                if (mapping.TryGetValue(system.GetTypeId(), out systems))
                {
                    systems.Add(system);
                }
            }
            return mapping;
        }
    }
}
