using Autodesk.Revit.DB;
using BelviLixPluginsSHCommonData;

namespace BelviLixRevitSHInteraction
{
    /// <summary>
    /// Between Revit's internal units (feet) and the support and hanger data's millimetres.
    /// </summary>
    public static class ConvertUtility
    {
        private const double mmPerFoot = 304.8;

        public static XYZ TransformPoint(XYZ point, Transform transform)
        {
            return transform.OfPoint(point);
        }

        /// <summary>
        /// The point as it is, in feet.
        /// </summary>
        public static Point3D ConvertPoint3D(XYZ point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// The point in millimetres.
        /// </summary>
        public static Point3D ConvertMetricValue(XYZ point)
        {
            return new Point3D(point.X * mmPerFoot, point.Y * mmPerFoot, point.Z * mmPerFoot);
        }

        /// <summary>
        /// Feet in millimetres.
        /// </summary>
        public static double ConvertMetricValue(double feet)
        {
            return feet * mmPerFoot;
        }

        /// <summary>
        /// Millimetres in feet, Revit's internal (imperial) length.
        /// </summary>
        public static double ConvertInchValue(double millimetres)
        {
            return millimetres / mmPerFoot;
        }
    }
}
