using Autodesk.Revit.DB;

namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// A segment of a grid: the grid element, its line or arc and its extents.
    /// </summary>
    public class CurveInfo
    {
        public CurveInfo(Grid grid)
        {
            Element = grid;
            GridCurve = grid.Curve;
            GridOutline = grid.GetExtents();
        }

        public Element Element { get; set; }

        public ElementId ElementId => Element?.Id ?? ElementId.InvalidElementId;

        public Curve GridCurve { get; set; }

        public Outline GridOutline { get; set; }
    }
}
