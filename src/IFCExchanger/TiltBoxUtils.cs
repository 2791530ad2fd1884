/*
 * Fits a tilted box around a point cloud: one static method centres the points on their mean,
 * builds their 3×3 scatter matrix, turns it diagonal by plane rotations and measures the points
 * along the resulting axes. The box passed in is filled in place, or created when null, and the
 * point list is only read. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IFCExchangerData;

namespace IFCExchanger
{
    /// <summary>
    /// The box that fits points along their principal axes.
    /// </summary>
    public static class TiltBoxUtils
    {
        /// <summary>
        /// The axes are the eigenvectors of the points' covariance (Jacobi's method), ordered by
        /// spread, the longest first; the sizes and centre are the points' extent along them. False
        /// without points.
        /// </summary>
        public static bool GetTiltBoxInfo(ref List<Point3D> points, ref Box3D box)
        {
            if (points == null || points.Count == 0)
            {
                return false;
            }
            // The mean is the origin for all that follows; v holds each point relative to it.
            double[] mean = { points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z) };
            double[][] v = points.Select(p => new[] { p.X - mean[0], p.Y - mean[1], p.Z - mean[2] }).ToArray();
            // a becomes the scatter matrix (sums of products, not divided by the count, which
            // leaves its eigenvectors the same); e starts as the identity and collects the
            // rotations.
            double[,] a = new double[3, 3], e = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    a[i, j] = v.Sum(q => q[i] * q[j]);
            // Each sweep rotates the three off-diagonal pairs in turn; 50 sweeps is a cap, and
            // pairs already under 1e-15 are skipped.
            for (int sweep = 0; sweep < 50; sweep++)
            {
                for (int p = 0; p < 2; p++)
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (Math.Abs(a[p, q]) < 1e-15)
                        {
                            continue;
                        }
                        double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                        // t is the smaller root of t² + 2θt − 1 = 0, the tangent of the angle that
                        // zeroes a[p,q]; θ = 0 gives t = 1, a 45° turn.
                        double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                        double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
                        for (int k = 0; k < 3; k++)
                        {
                            double akp = a[k, p], akq = a[k, q];
                            // Columns then rows apply Jᵀ·a·J, so a stays symmetric.
                            a[k, p] = c * akp - s * akq;
                            a[k, q] = s * akp + c * akq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double apk = a[p, k], aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk;
                            a[q, k] = s * apk + c * aqk;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double ekp = e[k, p], ekq = e[k, q];
                            // e's columns become the eigenvectors, still of unit length because
                            // each rotation is orthonormal.
                            e[k, p] = c * ekp - s * ekq;
                            e[k, q] = s * ekp + c * ekq;
                        }
                    }
            }
            // The diagonal now holds the spreads; the largest gives AxisX.
            int[] order = new[] { 0, 1, 2 }.OrderByDescending(i => a[i, i]).ToArray();
            Point3D[] axes = order.Select(i => new Point3D(e[0, i], e[1, i], e[2, i])).ToArray();
            double[] low = new double[3], high = new double[3];
            for (int k = 0; k < 3; k++)
            {
                // Each extent is measured from the mean, so low and high are offsets from it.
                double[] d = v.Select(q => q[0] * axes[k].X + q[1] * axes[k].Y + q[2] * axes[k].Z).ToArray();
                low[k] = d.Min();
                high[k] = d.Max();
            }
            // A null box is replaced by a new one, which the ref parameter hands back.
            box = box ?? new Box3D();
            box.AxisX = axes[0];
            box.AxisY = axes[1];
            box.AxisZ = axes[2];
            box.Length = high[0] - low[0];
            box.Width = high[1] - low[1];
            box.Height = high[2] - low[2];
            // E.g. points (0,0,0) and (2,0,0): mean (1,0,0), extent −1..1 along X, length 2,
            // centre (1,0,0).
            double[] centre = (double[])mean.Clone();
            for (int k = 0; k < 3; k++)
            {
                double m = (low[k] + high[k]) / 2;
                centre[0] += axes[k].X * m;
                centre[1] += axes[k].Y * m;
                centre[2] += axes[k].Z * m;
            }
            box.CenterPoint = new Point3D(centre[0], centre[1], centre[2]);
            return true;
        }
    }
}
