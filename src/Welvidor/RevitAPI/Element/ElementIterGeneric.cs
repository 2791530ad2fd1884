using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Lists a document's elements of a given class.
    /// </summary>
    public static class ElementIterGeneric
    {
        /// <summary>
        /// The element types of class T in the category.
        /// </summary>
        public static List<T> ElementTypes<T>(Document document, BuiltInCategory category) where T : ElementType
        {
            return new FilteredElementCollector(document).OfCategory(category).WhereElementIsElementType().OfType<T>().ToList();
        }

        /// <summary>
        /// The element types of class T.
        /// </summary>
        public static List<T> ElementTypes<T>(Document document) where T : ElementType
        {
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// The elements of class T, element types included when T is one.
        /// </summary>
        public static List<T> Elements<T>(Document document) where T : Autodesk.Revit.DB.Element
        {
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>().ToList();
        }
    }
}
