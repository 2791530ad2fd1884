namespace NorroVan.Models.ViewManager
{
    /// <summary>
    /// A column of a grid as kept in the column configuration: its property, view type, place and
    /// whether it shows.
    /// </summary>
    public class ViewManagerConlumnInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// The Revit view type (as a number) whose grid has the column.
        /// </summary>
        public int ViewType { get; set; }

        public int Index { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsCanEdit { get; set; }
    }
}
