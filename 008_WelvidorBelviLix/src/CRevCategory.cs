using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A Revit category of a document.
    /// </summary>
    public class CRevCategory
    {
        public CRevCategory(BuiltInCategory category, Document document)
        {
            m_category = Category.GetCategory(document, category);
        }

        /// <summary>
        /// The category's name; null when the document has no such category.
        /// </summary>
        public string name()
        {
            return m_category?.Name;
        }

        private readonly Category m_category;
    }
}
