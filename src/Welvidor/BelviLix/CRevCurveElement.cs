using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A duct, pipe, cable tray or conduit segment: its level, outer height and elevation.
    /// </summary>
    public class CRevCurveElement : CRevDetailedElement
    {
        public CRevCurveElement(Autodesk.Revit.DB.Element element) : base(element)
        {
            curve = (MEPCurve)element;
        }

        public MEPCurve curve { get; private set; }

        public Level level
        {
            get { return curve.ReferenceLevel; }
        }

        /// <summary>
        /// The outer height, the diameter of a round one, in millimetres.
        /// </summary>
        public double outerHeightWithInsulation_mm
        {
            get { return UnitUtils.ConvertFromInternalUnits(curve.Diameter > 0 ? curve.Diameter : curve.Height, UnitTypeId.Millimeters); }
        }

        public double diameter_mm
        {
            get { return UnitUtils.ConvertFromInternalUnits(curve.Diameter, UnitTypeId.Millimeters); }
        }

        public double width_mm
        {
            get { return UnitUtils.ConvertFromInternalUnits(curve.Width, UnitTypeId.Millimeters); }
        }

        public double height_mm
        {
            get { return UnitUtils.ConvertFromInternalUnits(curve.Height, UnitTypeId.Millimeters); }
        }

        /// <summary>
        /// The segment's type; a duct's is a duct type.
        /// </summary>
        public CRevCurveType curveType
        {
            get { return curve is Autodesk.Revit.DB.Mechanical.Duct ? new CRevDuctType(curve.MEPCurveType) : new CRevCurveType(curve.MEPCurveType); }
        }

        public bool isRound()
        {
            return curve.Diameter > 0;
        }

        /// <summary>
        /// Whether the segment runs up or down, within a degree of the vertical.
        /// </summary>
        public bool isVertical()
        {
            Curve line = (curve.Location as LocationCurve)?.Curve;
            return line != null && System.Math.Abs((line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize().Z) > System.Math.Cos(System.Math.PI / 180);
        }

        /// <summary>
        /// The elevation of the segment's centre line above its level, in internal units; false when
        /// the segment has no line.
        /// </summary>
        public bool getElevation(ref double height)
        {
            Curve line = (curve.Location as LocationCurve)?.Curve;
            if (line == null)
            {
                return false;
            }
            height = (line.GetEndPoint(0).Z + line.GetEndPoint(1).Z) / 2 - (level?.Elevation ?? 0.0);
            return true;
        }
    }
}
