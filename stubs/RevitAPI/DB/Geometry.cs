// Revit's stand-in: points, vectors, transforms, curves and boxes of Autodesk.Revit.DB, with real math.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        /// <summary>
        /// Any index other than 0 or 1 gives Z in this stub, while Revit throws for an index
        /// outside 0 to 2.
        /// </summary>
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public bool IsValidObject => true;
        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double d) => new XYZ(X * d, Y * d, Z * d);
        public XYZ Divide(double d) => new XYZ(X / d, Y / d, Z / d);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public XYZ Normalize() { double l = GetLength(); return l < 1e-12 ? new XYZ(0, 0, 0) : Divide(l); }
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < 1e-9;
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) <= tolerance;
        public double AngleTo(XYZ o)
        {
            double d = GetLength() * o.GetLength();
            return d < 1e-12 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(o) / d)));
        }
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ a = this.Subtract(normal.Multiply(DotProduct(normal))), b = right.Subtract(normal.Multiply(right.DotProduct(normal)));
            double angle = Math.Atan2(a.CrossProduct(b).DotProduct(normal), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
        public static XYZ operator *(double d, XYZ a) => a.Multiply(d);
        public static XYZ operator /(XYZ a, double d) => a.Divide(d);
        public override string ToString() => $"({X:0.######}, {Y:0.######}, {Z:0.######})";
    }

    public partial class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public static UV Zero => new UV(0, 0);
        public UV Add(UV o) => new UV(U + o.U, V + o.V);
        public UV Subtract(UV o) => new UV(U - o.U, V - o.V);
        public double DistanceTo(UV o) => Math.Sqrt((U - o.U) * (U - o.U) + (V - o.V) * (V - o.V));
        public override string ToString() => $"({U:0.######}, {V:0.######})";
    }

    public partial class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ;
        }
        private Transform() { }
        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };
        public static Transform CreateTranslation(XYZ v) { Transform t = Identity; t.Origin = v; return t; }
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            XYZ a = axis.Normalize();
            Func<XYZ, XYZ> rot = v => v.Multiply(Math.Cos(angle)).Add(a.CrossProduct(v).Multiply(Math.Sin(angle))).Add(a.Multiply(a.DotProduct(v) * (1 - Math.Cos(angle))));
            Transform t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
            t.Origin = point.Subtract(t.OfVector(point));
            return t;
        }
        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public XYZ OfVector(XYZ v) => BasisX.Multiply(v.X).Add(BasisY.Multiply(v.Y)).Add(BasisZ.Multiply(v.Z));
        public XYZ OfPoint(XYZ p) => Origin.Add(OfVector(p));
        public Transform Multiply(Transform right)
        {
            return new Transform { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };
        }
        public Transform Inverse
        {
            get
            {
                // The basis is taken as orthonormal, as Revit's element transforms are.
                Transform t = new Transform
                {
                    BasisX = new XYZ(BasisX.X, BasisY.X, BasisZ.X),
                    BasisY = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y),
                    BasisZ = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z)
                };
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }
        public static Transform operator *(Transform a, Transform b) => a.Multiply(b);
    }

    public abstract partial class GeometryObject
    {
        /// <summary>
        /// Always true in this stub, while Revit gives false once the object is no longer valid.
        /// </summary>
        public bool IsValidObject => true;
        /// <summary>
        /// Always the invalid id in this stub, while Revit gives the graphics style assigned to the
        /// geometry when it has one.
        /// </summary>
        public ElementId GraphicsStyleId => ElementId.InvalidElementId;
    }

    public abstract partial class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Curve CreateTransformed(Transform transform);
        public virtual bool IsBound => true;
        public double ApproximateLength => Length;
        public virtual IList<XYZ> Tessellate()
        {
            List<XYZ> points = new List<XYZ>();
            // Always 17 points at even steps of the normalized parameter, while Revit spaces its
            // points to meet its display tolerance.
            for (int i = 0; i <= 16; i++) points.Add(Evaluate(i / 16.0, true));
            return points;
        }
        public virtual IntersectionResult Project(XYZ point)
        {
            double best = 0, bestDist = double.MaxValue;
            // The closest point comes from 201 evenly spaced samples, so it is only as near as the
            // nearest sample, and Parameter holds a normalized value from 0 to 1; Revit finds the
            // exact closest point and reports a raw parameter.
            for (int i = 0; i <= 200; i++)
            {
                double d = Evaluate(i / 200.0, true).DistanceTo(point);
                if (d < bestDist) { bestDist = d; best = i / 200.0; }
            }
            return new IntersectionResult(Evaluate(best, true), bestDist, best);
        }
        public double Distance(XYZ point) => Project(point).Distance;
    }

    public partial class IntersectionResult
    {
        public IntersectionResult(XYZ point, double distance, double parameter) { XYZPoint = point; Distance = distance; Parameter = parameter; }
        public XYZ XYZPoint { get; }
        public double Distance { get; }
        public double Parameter { get; }
        public UV UVPoint => m_uv ?? new UV(Parameter, 0);
    }

    public partial class Line : Curve
    {
        private readonly XYZ m_origin, m_end;
        private readonly bool m_bound;
        private Line(XYZ origin, XYZ end, bool bound) { m_origin = origin; m_end = end; m_bound = bound; }
        public static Line CreateBound(XYZ start, XYZ end)
        {
            // Only a length under 1e-9 is rejected in this stub, while Revit rejects any line
            // shorter than the application's short curve tolerance, which is much larger.
            if (start.DistanceTo(end) < 1e-9) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small.");
            return new Line(start, end, true);
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, origin.Add(direction.Normalize()), false);
        public override bool IsBound => m_bound;
        public XYZ Origin => m_origin;
        public XYZ Direction => m_end.Subtract(m_origin).Normalize();
        public override double Length => m_bound ? m_origin.DistanceTo(m_end) : double.PositiveInfinity;
        /// <summary>
        /// On an unbound line this gives the origin or the point one unit along the direction,
        /// while Revit throws when asked for an end point of an unbound curve.
        /// </summary>
        public override XYZ GetEndPoint(int index) => index == 0 ? m_origin : m_end;
        public override XYZ Evaluate(double parameter, bool normalized)
            => normalized ? m_origin.Add(m_end.Subtract(m_origin).Multiply(parameter)) : m_origin.Add(Direction.Multiply(parameter));
        public override Curve CreateTransformed(Transform t) => new Line(t.OfPoint(m_origin), t.OfPoint(m_end), m_bound);
        public override IList<XYZ> Tessellate() => new List<XYZ> { m_origin, m_end };
        public override IntersectionResult Project(XYZ point)
        {
            XYZ d = m_end.Subtract(m_origin);
            double t = d.DotProduct(point.Subtract(m_origin)) / d.DotProduct(d);
            if (m_bound) t = Math.Max(0, Math.Min(1, t));
            XYZ p = m_origin.Add(d.Multiply(t));
            return new IntersectionResult(p, p.DistanceTo(point), t * d.GetLength());
        }
    }

    public partial class Arc : Curve
    {
        private Arc() { }
        public XYZ Center { get; private set; }
        public double Radius { get; private set; }
        public XYZ XDirection { get; private set; }
        public XYZ YDirection { get; private set; }
        public XYZ Normal => XDirection.CrossProduct(YDirection);
        private double m_start, m_end;
        /// <summary>
        /// The axes are only normalized and the angles are taken as given, while Revit throws when
        /// the axes are not perpendicular or the end angle is not greater than the start angle.
        /// </summary>
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
            => new Arc { Center = center, Radius = radius, m_start = startAngle, m_end = endAngle, XDirection = xAxis.Normalize(), YDirection = yAxis.Normalize() };
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // The circle through three points, in their plane.
            XYZ a = end0, b = pointOnArc, c = end1;
            // For collinear points n is zero and the division gives non-finite values, while Revit
            // throws for such points.
            XYZ ab = b.Subtract(a), ac = c.Subtract(a), n = ab.CrossProduct(ac);
            XYZ center = a.Add(n.CrossProduct(ab).Multiply(ac.DotProduct(ac)).Add(ac.CrossProduct(n).Multiply(ab.DotProduct(ab))).Divide(2 * n.DotProduct(n)));
            XYZ x = a.Subtract(center).Normalize(), nz = n.Normalize(), y = nz.CrossProduct(x);
            Arc arc = new Arc { Center = center, Radius = a.DistanceTo(center), XDirection = x, YDirection = y, m_start = 0 };
            arc.m_end = x.AngleOnPlaneTo(c.Subtract(center), nz);
            return arc;
        }
        public override double Length => Radius * Math.Abs(m_end - m_start);
        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double angle = normalized ? m_start + (m_end - m_start) * parameter : parameter;
            return Center.Add(XDirection.Multiply(Radius * Math.Cos(angle))).Add(YDirection.Multiply(Radius * Math.Sin(angle)));
        }
        public override XYZ GetEndPoint(int index) => Evaluate(index == 0 ? 0 : 1, true);
        public override Curve CreateTransformed(Transform t)
            => new Arc { Center = t.OfPoint(Center), Radius = Radius, XDirection = t.OfVector(XDirection), YDirection = t.OfVector(YDirection), m_start = m_start, m_end = m_end };
    }

    public partial class BoundingBoxXYZ
    {
        public BoundingBoxXYZ() { Transform = Transform.Identity; Enabled = true; }
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; }
        public bool Enabled { get; set; }
        public bool IsSet => Min != null && Max != null;
        /// <summary>
        /// Both give true for every dimension in this stub, while Revit reports whether that bound
        /// is enabled.
        /// </summary>
        public bool get_MinEnabled(int dim) => true;
        public bool get_MaxEnabled(int dim) => true;
    }

    public partial class Outline
    {
        public Outline(XYZ min, XYZ max) { MinimumPoint = min; MaximumPoint = max; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;
        public void AddPoint(XYZ p)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, p.X), Math.Min(MinimumPoint.Y, p.Y), Math.Min(MinimumPoint.Z, p.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, p.X), Math.Max(MaximumPoint.Y, p.Y), Math.Max(MaximumPoint.Z, p.Z));
        }
        public bool Contains(XYZ p, double tolerance)
            => p.X >= MinimumPoint.X - tolerance && p.Y >= MinimumPoint.Y - tolerance && p.Z >= MinimumPoint.Z - tolerance
            && p.X <= MaximumPoint.X + tolerance && p.Y <= MaximumPoint.Y + tolerance && p.Z <= MaximumPoint.Z + tolerance;
        public bool Intersects(Outline o, double tolerance)
            => MinimumPoint.X <= o.MaximumPoint.X + tolerance && o.MinimumPoint.X <= MaximumPoint.X + tolerance
            && MinimumPoint.Y <= o.MaximumPoint.Y + tolerance && o.MinimumPoint.Y <= MaximumPoint.Y + tolerance
            && MinimumPoint.Z <= o.MaximumPoint.Z + tolerance && o.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
    }

    public partial class Plane : GeometryObject
    {
        private Plane() { }
        public XYZ Origin { get; private set; }
        public XYZ Normal { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n).Normalize() : XYZ.BasisX;
            return new Plane { Origin = origin, Normal = n, XVec = x, YVec = n.CrossProduct(x) };
        }
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
            => new Plane { Origin = origin, XVec = basisX.Normalize(), YVec = basisY.Normalize(), Normal = basisX.CrossProduct(basisY).Normalize() };
        public void Project(XYZ point, out UV uv, out double distance)
        {
            XYZ d = point.Subtract(Origin);
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            distance = Math.Abs(d.DotProduct(Normal));
        }
    }
}
namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.Exception
    {
        public ApplicationException() { }
        public ApplicationException(string message) : base(message) { }
    }
    public partial class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message) { }
    }
    public partial class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException(string message) : base(message) { }
    }
    public partial class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }
    public partial class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException() : base("The user aborted the pick operation.") { }
        public OperationCanceledException(string message) : base(message) { }
    }
    public partial class InvalidObjectException : InvalidOperationException
    {
        public InvalidObjectException(string message) : base(message) { }
    }
}
