using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// Moves the network part up or down so that the selected segment's centre comes to the offset
    /// above the reference level. Stretched segments keep their far end, unless segment lengths are
    /// fixed, when they move along; air terminals with an adjustable collar keep their place and
    /// take the difference in their collar, when so asked.
    /// </summary>
    public class SegmentOffsetChanger
    {
        public SegmentOffsetChanger(ChangeSegmentOffsetElements parts)
        {
            m_parts = parts;
        }

        public void ChangeSegmentOffset(double centerOffset_mm, Level referenceLevel, bool useFixedSegmentLength, bool adjustTerminalCollar)
        {
            double center = 0.0;
            m_parts.SelectedElement.getElevation(ref center);
            double currentZ = center + (m_parts.SelectedElement.level?.Elevation ?? 0.0);
            double dz = (referenceLevel?.Elevation ?? 0.0) + UnitUtils.ConvertToInternalUnits(centerOffset_mm, UnitTypeId.Millimeters) - currentZ;
            if (System.Math.Abs(dz) < 1e-9)
            {
                return;
            }
            XYZ move = new XYZ(0, 0, dz);
            foreach (MEPCurve curve in m_parts.MovedElements)
            {
                curve.Location.Move(move);
            }
            foreach (Element fitting in m_parts.MovedFittings)
            {
                fitting.Location.Move(move);
            }
            foreach (Connector joined in m_parts.StretchedConnectors)
            {
                LocationCurve location = (LocationCurve)joined.Owner.Location;
                if (useFixedSegmentLength)
                {
                    location.Move(move);
                    continue;
                }
                XYZ a = location.Curve.GetEndPoint(0), b = location.Curve.GetEndPoint(1);
                location.Curve = a.IsAlmostEqualTo(joined.Origin, 1e-6) ? Line.CreateBound(a.Add(move), b) : Line.CreateBound(a, b.Add(move));
            }
            foreach (FamilyInstance terminal in m_parts.CollarChangeableTerminal)
            {
                if (adjustTerminalCollar)
                {
                    Parameter collar = terminal.LookupParameter(ChangeSegmentOffsetElements.ParamNameCollarLength);
                    collar.Set(collar.AsDouble() + dz);
                }
                else
                {
                    terminal.Location.Move(move);
                }
            }
        }

        private readonly ChangeSegmentOffsetElements m_parts;
    }
}
