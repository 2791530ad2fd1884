using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Allows a segment whose run is horizontal: its rise may be at most the tolerance times its
    /// length.
    /// </summary>
    public class CRevHorizontalConnectorRule : ICRevSelectionRule
    {
        public CRevHorizontalConnectorRule(double tolerance)
        {
            m_tolerance = tolerance;
        }

        public bool allow(Element element)
        {
            Curve line = ((element as MEPCurve)?.Location as LocationCurve)?.Curve;
            return line != null && Math.Abs(line.GetEndPoint(1).Z - line.GetEndPoint(0).Z) <= m_tolerance * line.Length;
        }

        private readonly double m_tolerance;
    }
}
