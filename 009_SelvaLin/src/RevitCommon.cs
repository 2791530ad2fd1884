using Autodesk.Revit.DB;
using NorroVan.Utils;

namespace SelvaLin
{
    /// <summary>
    /// Revit helpers of the plug-ins: positions in shared coordinates.
    /// </summary>
    public static partial class RevitCommon
    {
        /// <summary>
        /// Where the document's internal origin lies in shared coordinates.
        /// </summary>
        public static XYZ InternalOriginSharedPosition(Document doc)
        {
            DocumentExtension.FilterBasePoint(doc, out BasePoint basePoint, out BasePoint surveyPoint);
            return surveyPoint == null ? XYZ.Zero : surveyPoint.SharedPosition - surveyPoint.Position;
        }

        /// <summary>
        /// The point's position in shared coordinates.
        /// </summary>
        public static XYZ BasePointSharedPosition(BasePoint point)
        {
            return point.SharedPosition;
        }

        /// <summary>
        /// The point's position in the document's internal coordinates.
        /// </summary>
        public static XYZ BasePointSharedPositionEx(BasePoint point)
        {
            return point.Position;
        }
    }
}
