using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// The host's elements of the clash check's categories.
    /// </summary>
    public class ClashFilter : ValidCategoryFilter
    {
        public ClashFilter(Document document) : base(document, false)
        {
        }
    }
}
