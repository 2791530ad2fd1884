using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace BelviLixModifyUtility
{
    /// <summary>
    /// Adjusts segments (ducts, pipes, cable trays, conduits) to a reference segment, round after
    /// round until the user presses Esc: the user picks the reference, then the segments. Alignment
    /// moves each segment up or down so its bottom, centre line or top is at the reference's (or the
    /// height given, above the segments' level); spacing sets the parallel segments beside the
    /// reference, in the order of their distance from it and each on its own side, the given
    /// distance apart (centre to centre, or edge to edge rounded to the round value).
    /// </summary>
    public class SegmentAdjustment
    {
        private const double sm_mm = 304.8;
        private readonly UIDocument m_uiDoc;
        private readonly SegmentAdjustmentData m_data;

        public SegmentAdjustment(UIDocument uiDoc, SegmentAdjustmentData data)
        {
            m_uiDoc = uiDoc;
            m_data = data;
        }

        private class SegmentFilter : ISelectionFilter
        {
            private readonly SegmentAdjustment m_owner;
            public SegmentFilter(SegmentAdjustment owner) { m_owner = owner; }
            public bool AllowElement(Element elem) => m_owner.isAdjusted(elem);
            public bool AllowReference(Reference reference, XYZ position) => false;
        }

        private bool isAdjusted(Element e)
        {
            return e is MEPCurve curve && (curve.Location as LocationCurve)?.Curve is Line
                && (e is Duct && m_data.IsCheckDucts || e is Pipe && m_data.IsCheckPipes || e is CableTray && m_data.IsCheckCableTrays || e is Conduit && m_data.IsCheckConduits);
        }

        /// <summary>
        /// Rounds of picks until the user presses Esc or stop says so; the segments adjusted.
        /// </summary>
        public int Run(Func<bool> stop)
        {
            int count = 0;
            while (!stop())
            {
                try
                {
                    MEPCurve reference = (MEPCurve)m_uiDoc.Document.GetElement(m_uiDoc.Selection.PickObject(ObjectType.Element, new SegmentFilter(this), "Pick the reference segment"));
                    List<MEPCurve> segments = m_uiDoc.Selection.PickObjects(ObjectType.Element, new SegmentFilter(this), "Pick the segments to adjust")
                        .Select(r => (MEPCurve)m_uiDoc.Document.GetElement(r)).Where(s => s.Id != reference.Id).ToList();
                    using (Transaction transaction = new Transaction(m_uiDoc.Document, "Segment Adjustment"))
                    {
                        transaction.Start();
                        count += Adjust(reference, segments);
                        transaction.Commit();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
            }
            return count;
        }

        /// <summary>
        /// Adjusts the segments to the reference, inside the caller's transaction; the segments moved.
        /// </summary>
        public int Adjust(MEPCurve reference, IList<MEPCurve> segments)
        {
            HashSet<ElementId> moved = new HashSet<ElementId>();
            if (m_data.IsCheckedAlignment)
            {
                double target = m_data.IsElevationChecked ? double.NaN : edge(reference);
                foreach (MEPCurve segment in segments)
                {
                    double wanted = double.IsNaN(target) ? (m_uiDoc.Document.GetElement(segment.LevelId) as Level)?.Elevation ?? 0.0 : target;
                    if (double.IsNaN(target))
                    {
                        wanted += m_data.CustomizedHeight / sm_mm;
                    }
                    double dz = wanted - edge(segment);
                    if (Math.Abs(dz) > 1e-9)
                    {
                        segment.Location.Move(new XYZ(0, 0, dz));
                        moved.Add(segment.Id);
                    }
                }
            }
            if (m_data.IsCheckedSpacing)
            {
                Line axis = (Line)((LocationCurve)reference.Location).Curve;
                XYZ direction = new XYZ(axis.Direction.X, axis.Direction.Y, 0).Normalize();
                XYZ across = new XYZ(-direction.Y, direction.X, 0);
                double offsetOf(MEPCurve s) => (((LocationCurve)s.Location).Curve.GetEndPoint(0) - axis.GetEndPoint(0)).DotProduct(across);
                foreach (int sideSign in new[] { 1, -1 })
                {
                    MEPCurve previous = reference;
                    double previousOffset = 0.0;
                    foreach (MEPCurve segment in segments.Where(s => isParallel(s, direction) && Math.Sign(offsetOf(s)) == sideSign).OrderBy(s => Math.Abs(offsetOf(s))))
                    {
                        double offset = previousOffset + sideSign * Spacing(previous, segment);
                        double shift = offset - offsetOf(segment);
                        if (Math.Abs(shift) > 1e-9)
                        {
                            segment.Location.Move(across * shift);
                            moved.Add(segment.Id);
                        }
                        previous = segment;
                        previousOffset = offset;
                    }
                }
            }
            return moved.Count;
        }

        /// <summary>
        /// The distance (feet) between the centre lines of two neighbouring segments: the centre to
        /// centre value, or the edge to edge value plus their half widths, rounded up to the round value
        /// when asked (within 0.01 mm).
        /// </summary>
        public double Spacing(MEPCurve a, MEPCurve b)
        {
            if (m_data.IsCenterToCenterChecked)
            {
                return number(m_data.CenterToCenterValue) / sm_mm;
            }
            double distance = number(m_data.EdgeToEdgeValue) + (halfSize(a, false) + halfSize(b, false)) * sm_mm;
            if (m_data.IsRoundChecked && m_data.RoundValue > 0)
            {
                distance = Math.Ceiling((distance - 0.01) / m_data.RoundValue) * m_data.RoundValue;
            }
            return distance / sm_mm;
        }

        private static double number(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0.0;
        }

        private static bool isParallel(MEPCurve segment, XYZ direction)
        {
            Line line = (Line)((LocationCurve)segment.Location).Curve;
            XYZ d = new XYZ(line.Direction.X, line.Direction.Y, 0);
            return d.GetLength() > 1e-9 && Math.Abs(Math.Abs(d.Normalize().DotProduct(direction)) - 1) < 1e-6;
        }

        /// <summary>
        /// Half the segment's height (vertical) or width, with its insulation when asked (feet).
        /// </summary>
        private double halfSize(MEPCurve segment, bool vertical)
        {
            double size = segment.Diameter > 0 ? segment.Diameter : vertical ? segment.Height : segment.Width;
            double insulation = m_data.IsWithInsulationChecked ? segment.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS)?.AsDouble() ?? 0.0 : 0.0;
            return size / 2 + insulation;
        }

        /// <summary>
        /// The height of the aligned edge of the segment (its start's).
        /// </summary>
        private double edge(MEPCurve segment)
        {
            double z = ((LocationCurve)segment.Location).Curve.GetEndPoint(0).Z;
            switch (m_data.AlignmentOption)
            {
                case AlignmentOptionEnum.BottomAlignment: return z - halfSize(segment, true);
                case AlignmentOptionEnum.TopAlignment: return z + halfSize(segment, true);
                default: return z;
            }
        }
    }
}
