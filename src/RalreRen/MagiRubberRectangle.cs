using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalreRen
{
    /// <summary>
    /// A rectangle the user gives by two corners on a plane.
    /// </summary>
    public static class MagiRubberRectangle
    {
        /// <summary>
        /// Picks the two corners, each put onto the plane; Esc throws System.OperationCanceledException.
        /// </summary>
        public static void PickRectangle(UIDocument uiDocument, string prompt1, string prompt2, ref XYZ first, ref XYZ second, Plane plane)
        {
            try
            {
                first = onPlane(uiDocument.Selection.PickPoint(prompt1), plane);
                second = onPlane(uiDocument.Selection.PickPoint(prompt2), plane);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e)
            {
                throw new System.OperationCanceledException(e.Message, e);
            }
        }

        private static XYZ onPlane(XYZ point, Plane plane)
        {
            return point.Subtract(plane.Normal.Multiply(plane.Normal.DotProduct(point.Subtract(plane.Origin))));
        }
    }
}
