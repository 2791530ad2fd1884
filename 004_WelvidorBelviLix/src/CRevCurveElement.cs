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
