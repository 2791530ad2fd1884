/*
 * Counts the members of an assembly type's placed instance. The type is resolved to an
 * AssemblyInstance by scanning the document, and its member ids are turned into elements once, in
 * the constructor. The two count methods filter that cached list: one by the part class parameter,
 * read from the element or else its type, and one by built-in category. A type with no placed
 * instance gives an empty list, so both counts are 0.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// An assembly type as a product: the parts of its assemblies, counted by part class and by
    /// category.
    /// </summary>
    public class CRevAssemblyType
    {
        public static CRevAssemblyType get(AssemblyType assemblyType)
        {
            // Each call scans every AssemblyInstance in the document. Only the first one of this
            // type is used, so a type placed several times is counted from one instance.
            return new CRevAssemblyType(instanceOf(assemblyType));
        }

        /// <summary>
        /// The category its assemblies are named after; INVALID when it has none placed.
        /// </summary>
        public static BuiltInCategory categoryOf(AssemblyType assemblyType)
        {
            AssemblyInstance instance = instanceOf(assemblyType);
            // Having no instance and having an instance without a naming category both give
            // INVALID. Otherwise the id's value is cast straight to the category enum.
            return instance == null || instance.NamingCategoryId == ElementId.InvalidElementId ? BuiltInCategory.INVALID : (BuiltInCategory)instance.NamingCategoryId.Value;
        }

        public int getPartClassCount(Magi.PartClassId partClass)
        {
            // The part's own parameter is tried first, then its type's. A part that has the
            // parameter on neither is never counted, even when partClass is 0, because the value
            // must come from a successful read.
            return m_parts.Count(part =>
            {
                int value = 0;
                return (CElementParameters.tryGetValue(part, CSharedParamId.PartClassId, ref value)
                        || CElementParameters.tryGetValue(part.Document.GetElement(part.GetTypeId()), CSharedParamId.PartClassId, ref value))
                    && value == (int)partClass;
            });
        }

        public int getCategoryCount(BuiltInCategory category)
        {
            // Parts without a category are skipped rather than dereferenced.
            return m_parts.Count(part => part.Category != null && part.Category.BuiltInCategory == category);
        }

        private CRevAssemblyType(AssemblyInstance instance)
        {
            m_parts = instance == null ? new List<Element>() : instance.GetMemberIds().Select(instance.Document.GetElement).ToList();
        }

        private static AssemblyInstance instanceOf(AssemblyType assemblyType)
        {
            return new FilteredElementCollector(assemblyType.Document).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>()
                .FirstOrDefault(instance => instance.GetTypeId() == assemblyType.Id);
        }

        private readonly List<Element> m_parts;
    }
}
