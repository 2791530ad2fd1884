// Revit's stand-in: curve loops and solids of Autodesk.Revit.DB. A solid is a union of convex
// pieces (each a list of planar faces, outward), made by extruding curve loops; transforms,
// boxes, volumes and intersections are real math. Arcs are taken as 24-sided polygons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> m_curves = new List<Curve>();
        public void Append(Curve curve) => m_curves.Add(curve);
        public static CurveLoop Create(IList<Curve> curves) { CurveLoop loop = new CurveLoop(); loop.m_curves.AddRange(curves); return loop; }
        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) => Create(loop.m_curves.Select(c => c.CreateTransformed(transform)).ToList());
        public int NumberOfCurves() => m_curves.Count;
        public bool IsOpen() => m_curves.Count == 0 || !m_curves[0].GetEndPoint(0).IsAlmostEqualTo(m_curves[m_curves.Count - 1].GetEndPoint(1), 1e-6);
        public IEnumerator<Curve> GetEnumerator() => m_curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The loop's corners in order, an arc as 24 sides.</summary>
        internal List<XYZ> polygon()
        {
            List<XYZ> points = new List<XYZ>();
            foreach (Curve c in m_curves)
            {
                // Any curve but an arc gives only its start point, so an ellipse or spline becomes
                // a straight chord.
                IList<XYZ> t = c is Arc ? Enumerable.Range(0, 24).Select(i => c.Evaluate(i / 24.0, true)).ToList() : new List<XYZ> { c.GetEndPoint(0) };
                foreach (XYZ p in t) if (points.Count == 0 || !points[points.Count - 1].IsAlmostEqualTo(p, 1e-9)) points.Add(p);
            }
            if (points.Count > 1 && points[0].IsAlmostEqualTo(points[points.Count - 1], 1e-9)) points.RemoveAt(points.Count - 1);
            return points;
        }
    }

    public partial class Solid : GeometryObject
    {
        // Each piece is convex: its faces are planar polygons whose corners run anticlockwise seen from outside.
        internal readonly List<List<XYZ[]>> m_pieces = new List<List<XYZ[]>>();
        public double Volume => m_pieces.Sum(pieceVolume);
        /// <summary>
        /// Sums the faces of every piece, so the shared inner faces of a profile cut into triangles
        /// are counted too, unlike Revit's outer surface only.
        /// </summary>
        public double SurfaceArea => m_pieces.SelectMany(p => p).Sum(f => normalOf(f).GetLength() / 2);
        public BoundingBoxXYZ GetBoundingBox()
        {
            List<XYZ> pts = m_pieces.SelectMany(p => p).SelectMany(f => f).ToList();
            if (pts.Count == 0) return null;
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }

        /// <summary>A prism: the convex polygon swept along the vector.</summary>
        internal static List<XYZ[]> prism(IList<XYZ> polygon, XYZ sweep)
        {
            XYZ[] bottom = polygon.ToArray();
            // Faces point outward: the bottom against the sweep.
            if (normalOf(bottom).DotProduct(sweep) > 0) Array.Reverse(bottom);
            XYZ[] top = bottom.Select(p => p.Add(sweep)).Reverse().ToArray();
            List<XYZ[]> faces = new List<XYZ[]> { bottom, top };
            for (int i = 0; i < bottom.Length; i++)
            {
                XYZ a = bottom[i], b = bottom[(i + 1) % bottom.Length];
                faces.Add(new[] { b, a, a.Add(sweep), b.Add(sweep) });
            }
            return faces;
        }

        /// <summary>Twice the area times the unit normal of a planar polygon (Newell's method).</summary>
        internal static XYZ normalOf(IList<XYZ> f)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < f.Count; i++)
            {
                XYZ a = f[i], b = f[(i + 1) % f.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z);
        }

        private static double pieceVolume(List<XYZ[]> faces)
        {
            double v = 0;
            foreach (XYZ[] f in faces)
                for (int i = 1; i + 1 < f.Length; i++) v += f[0].DotProduct(f[i].CrossProduct(f[i + 1]));
            return Math.Abs(v) / 6;
        }

        /// <summary>The part of a convex piece on the inner side of a plane (normal n, n·p &lt;= d).</summary>
        internal static List<XYZ[]> clip(List<XYZ[]> faces, XYZ n, double d)
        {
            List<XYZ[]> result = new List<XYZ[]>();
            List<XYZ> cut = new List<XYZ>();
            foreach (XYZ[] f in faces)
            {
                List<XYZ> kept = new List<XYZ>();
                for (int i = 0; i < f.Length; i++)
                {
                    XYZ a = f[i], b = f[(i + 1) % f.Length];
                    double da = n.DotProduct(a) - d, db = n.DotProduct(b) - d;
                    if (da <= 1e-12) kept.Add(a);
                    if ((da < -1e-12 && db > 1e-12) || (da > 1e-12 && db < -1e-12))
                    {
                        XYZ p = a.Add(b.Subtract(a).Multiply(da / (da - db)));
                        kept.Add(p); cut.Add(p);
                    }
                    else if (Math.Abs(da) <= 1e-12) cut.Add(a);
                }
                if (kept.Count >= 3 && normalOf(kept).GetLength() > 1e-12) result.Add(kept.ToArray());
            }
            if (result.Count == 0) return result;
            if (cut.Count >= 3)
            {
                // The cap: the cut points in order around their centre, facing along the normal.
                XYZ c = cut.Aggregate(XYZ.Zero, (s, p) => s.Add(p)).Divide(cut.Count);
                XYZ u = cut.Select(p => p.Subtract(c)).OrderByDescending(p => p.GetLength()).First().Normalize(), w = n.Normalize().CrossProduct(u);
                List<XYZ> cap = cut.OrderBy(p => Math.Atan2(p.Subtract(c).DotProduct(w), p.Subtract(c).DotProduct(u))).ToList();
                for (int i = cap.Count - 1; i > 0; i--) if (cap[i].IsAlmostEqualTo(cap[i - 1], 1e-9)) cap.RemoveAt(i);
                if (cap.Count >= 3 && normalOf(cap).GetLength() > 1e-12) result.Add(cap.ToArray());
            }
            return result.Count >= 4 ? result : new List<XYZ[]>();
        }

        internal static IEnumerable<(XYZ n, double d)> planes(List<XYZ[]> faces)
            => faces.Select(f => { XYZ n = normalOf(f).Normalize(); return (n, n.DotProduct(f[0])); });
    }

    public partial class Mesh : GeometryObject
    {
        public IList<XYZ> Vertices { get; } = new List<XYZ>();
    }

    public static partial class GeometryCreationUtilities
    {
        /// <summary>Sweeps each loop along the direction; a loop that is not convex is cut into triangles first.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            if (extrusionDist <= 0) throw new Exceptions.ArgumentException("The extrusion distance must be positive.");
            Solid solid = new Solid();
            XYZ sweep = extrusionDir.Normalize().Multiply(extrusionDist);
            // Each loop becomes solid material on its own, so an inner loop adds material where
            // Revit would cut a hole.
            foreach (CurveLoop loop in profileLoops)
            {
                if (loop.IsOpen()) throw new Exceptions.ArgumentException("The profile loop is open.");
                List<XYZ> poly = loop.polygon();
                if (poly.Count < 3 || Solid.normalOf(poly).GetLength() < 1e-12) throw new Exceptions.ArgumentException("The profile loop has no area.");
                foreach (List<XYZ> part in convexParts(poly)) solid.m_pieces.Add(Solid.prism(part, sweep));
            }
            return solid;
        }

        private static IEnumerable<List<XYZ>> convexParts(List<XYZ> poly)
        {
            XYZ n = Solid.normalOf(poly);
            Func<XYZ, XYZ, XYZ, bool> convex = (a, b, c) => b.Subtract(a).CrossProduct(c.Subtract(b)).DotProduct(n) >= -1e-12;
            if (Enumerable.Range(0, poly.Count).All(i => convex(poly[i], poly[(i + 1) % poly.Count], poly[(i + 2) % poly.Count])))
            {
                yield return poly;
                yield break;
            }
            // Ear clipping.
            List<XYZ> rest = new List<XYZ>(poly);
            while (rest.Count > 3)
            {
                int k = Enumerable.Range(0, rest.Count).First(i =>
                {
                    XYZ a = rest[(i + rest.Count - 1) % rest.Count], b = rest[i], c = rest[(i + 1) % rest.Count];
                    return convex(a, b, c) && !rest.Any(p => p != a && p != b && p != c && inside(p, a, b, c, n));
                });
                yield return new List<XYZ> { rest[(k + rest.Count - 1) % rest.Count], rest[k], rest[(k + 1) % rest.Count] };
                rest.RemoveAt(k);
            }
            yield return rest;
        }

        private static bool inside(XYZ p, XYZ a, XYZ b, XYZ c, XYZ n)
            => b.Subtract(a).CrossProduct(p.Subtract(a)).DotProduct(n) > 0 && c.Subtract(b).CrossProduct(p.Subtract(b)).DotProduct(n) > 0 && a.Subtract(c).CrossProduct(p.Subtract(c)).DotProduct(n) > 0;
    }

    public static partial class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform)
        {
            Solid s = new Solid();
            foreach (List<XYZ[]> piece in solid.m_pieces) s.m_pieces.Add(piece.Select(f => f.Select(transform.OfPoint).ToArray()).ToList());
            return s;
        }
    }

    public enum BooleanOperationsType { Union, Difference, Intersect }

    public static partial class BooleanOperationsUtils
    {
        /// <summary>Only the intersection is computed: each pair of pieces, one clipped by the other's face planes.</summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            if (booleanType != BooleanOperationsType.Intersect) throw new Exceptions.InvalidOperationException("Only intersections are computed by the stand-in.");
            Solid s = new Solid();
            foreach (List<XYZ[]> a in solid0.m_pieces)
                foreach (List<XYZ[]> b in solid1.m_pieces)
                {
                    List<XYZ[]> piece = a;
                    foreach ((XYZ n, double d) in Solid.planes(b).ToList())
                    {
                        piece = Solid.clip(piece, n, d);
                        if (piece.Count == 0) break;
                    }
                    if (piece.Count > 0) s.m_pieces.Add(piece);
                }
            return s;
        }
    }
}
