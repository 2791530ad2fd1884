using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// The range, in millimetres above the reference level, in which the centre of the moving part
    /// may be put: a stretched segment must keep at least the segment's outer height of length, the
    /// segment may not go below its level, nor above the next level up. The snap limits are the
    /// same range at whole 10 mm steps.
    /// </summary>
    public class SegmentMinMaxOffsetCalculator
    {
        public const double SnapStep_mm = 10.0;

        public SegmentMinMaxOffsetCalculator(ChangeSegmentOffsetElements parts, Level referenceLevel)
        {
            m_parts = parts;
            m_referenceLevel = referenceLevel;
        }

        /// <summary>
        /// False when no offset is left for the segment.
        /// </summary>
        public bool CalculateMinMaxOffset(out double minOffset, out double maxOffset, out double minOffsetFromSnap, out double maxOffsetFromSnap)
        {
            double center = 0.0;
            m_parts.SelectedElement.getElevation(ref center);
            Level level = m_parts.SelectedElement.level;
            double levelElevation = level?.Elevation ?? 0.0;
            double shift = levelAboveReference;
            center += shift;
            double halfHeight = UnitUtils.ConvertToInternalUnits(m_parts.SelectedElement.outerHeightWithInsulation_mm, UnitTypeId.Millimeters) / 2;

            double min = shift + halfHeight;
            Level above = level == null ? null : new FilteredElementCollector(level.Document).OfClass(typeof(Level)).Cast<Level>()
                .Where(l => l.Elevation > levelElevation).OrderBy(l => l.Elevation).FirstOrDefault();
            double max = above == null ? double.PositiveInfinity : above.Elevation - levelElevation - halfHeight + shift;

            foreach (Connector joined in m_parts.StretchedConnectors)
            {
                Curve line = ((LocationCurve)joined.Owner.Location).Curve;
                XYZ fixedEnd = line.GetEndPoint(0).IsAlmostEqualTo(joined.Origin, 1e-6) ? line.GetEndPoint(1) : line.GetEndPoint(0);
                double minLength = 2 * halfHeight;
                if (fixedEnd.Z < joined.Origin.Z)
                {
                    min = Math.Max(min, center + (fixedEnd.Z + minLength - joined.Origin.Z));
                }
                else
                {
                    max = Math.Min(max, center + (fixedEnd.Z - minLength - joined.Origin.Z));
                }
            }

            minOffset = millimetres(min);
            maxOffset = millimetres(max);
            minOffsetFromSnap = Math.Ceiling(minOffset / SnapStep_mm) * SnapStep_mm;
            maxOffsetFromSnap = Math.Floor(maxOffset / SnapStep_mm) * SnapStep_mm;
            return minOffset <= maxOffset;
        }

        /// <summary>
        /// Narrows the range so that each air terminal that keeps its place keeps its collar between
        /// its shortest and longest length: the collar grows as much as the segment rises.
        /// </summary>
        public void CalculateAirTerminalCollarMinAndMaxOffset(ref double minOffset, ref double maxOffset, ref double minOffsetFromSnap, ref double maxOffsetFromSnap)
        {
            double center = 0.0;
            m_parts.SelectedElement.getElevation(ref center);
            center += levelAboveReference;
            foreach (FamilyInstance terminal in m_parts.CollarChangeableTerminal)
            {
                CRevElementSettings settings = new CRevElementSettings(terminal);
                double length = settings.find(ChangeSegmentOffsetElements.ParamNameCollarLength).AsDouble();
                double shortest = settings.find(ChangeSegmentOffsetElements.ParamNameMinCollarLength)?.AsDouble() ?? 0.0;
                double longest = settings.find(ChangeSegmentOffsetElements.ParamNameMaxCollarLength)?.AsDouble() ?? double.PositiveInfinity;
                minOffset = Math.Max(minOffset, millimetres(center + shortest - length));
                maxOffset = Math.Min(maxOffset, millimetres(center + longest - length));
            }
            minOffsetFromSnap = Math.Max(minOffsetFromSnap, Math.Ceiling(minOffset / SnapStep_mm) * SnapStep_mm);
            maxOffsetFromSnap = Math.Min(maxOffsetFromSnap, Math.Floor(maxOffset / SnapStep_mm) * SnapStep_mm);
        }

        /// <summary>
        /// How far the segment's level stands above the reference level, feet.
        /// </summary>
        private double levelAboveReference => (m_parts.SelectedElement.level?.Elevation ?? 0.0) - (m_referenceLevel?.Elevation ?? 0.0);

        private static double millimetres(double feet)
        {
            return double.IsInfinity(feet) ? feet : UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Millimeters);
        }

        private readonly ChangeSegmentOffsetElements m_parts;

        private readonly Level m_referenceLevel;
    }
}
