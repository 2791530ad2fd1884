using Autodesk.Revit.DB;

namespace NorroVan.Models
{
    /// <summary>
    /// A view manager column: the view's parameter, its cell templates and whether it is editable.
    /// </summary>
    public class ViewManagerParameterAttribute : McParameterAttribute
    {
        public ViewManagerParameterAttribute(BuiltInParameter parameter) : base(parameter)
        {
        }

        /// <summary>
        /// The text id of the column's header, for a column without a Revit parameter.
        /// </summary>
        public string ParaName { get; set; }

        public string StyleName { get; set; }

        public bool IsCellTemplate { get; set; }

        public string CellTemplateStyleName { get; set; }

        public string CellEditingTemplateStyleName { get; set; }

        public bool IsCanEdit { get; set; } = true;

        public int OrderIndex { get; set; }

        public bool IsReadonly { get; set; }
    }
}
