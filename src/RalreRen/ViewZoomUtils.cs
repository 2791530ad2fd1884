/*
 * Fits an open view to an element's model bounding box.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalreRen
{
    /// <summary>
    /// Zooms an open view to an element.
    /// </summary>
    public static class ViewZoomUtils
    {
        public static void ZoomToElement(Document document, UIView view, ElementId elementId)
        {
            // A missing element, an element with no box, or a null view leaves the view unchanged.
            BoundingBoxXYZ box = document.GetElement(elementId)?.get_BoundingBox(null);
            if (view != null && box != null)
            {
                view.ZoomAndCenterRectangle(box.Min, box.Max);
            }
        }
    }
}
