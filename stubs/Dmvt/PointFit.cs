// Stand-in for the native vision library beneath Delta: the least-squares fits that the
// calibration and alignment runs share (affine map, rigid move, circle through points, rotation
// centre from known turns) and the small linear solve under them. Points are (X, Y) in the image's
// y-down frame; a turn of a degrees maps (x, y) to (x cos a - y sin a, x sin a + y cos a). Param
// blocks write a point as its two doubles.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Delta
{
    internal static class PointFit
    {
        /// <summary>
        /// Solves a x = b (n x n) by elimination with partial pivoting; null when a is singular.
        /// </summary>
        internal static double[] Solve(double[,] a, double[] b)
        {
            int n = b.Length;
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        pivot = r;
                if (Math.Abs(a[pivot, col]) < 1e-9)
                    return null;
                for (int c = 0; c < n; c++)
                    (a[col, c], a[pivot, c]) = (a[pivot, c], a[col, c]);
                (b[col], b[pivot]) = (b[pivot], b[col]);
                for (int r = 0; r < n; r++)
                {
                    if (r == col)
                        continue;
                    double f = a[r, col] / a[col, col];
                    for (int c = col; c < n; c++)
                        a[r, c] -= f * a[col, c];
                    b[r] -= f * b[col];
                }
            }
            var x = new double[n];
            for (int i = 0; i < n; i++)
                x[i] = b[i] / a[i, i];
            return x;
        }

        /// <summary>
        /// The x that minimises the sum of (rows[k] . x - rhs[k])^2, through the normal equations;
        /// null when the rows do not fix x.
        /// </summary>
        internal static double[] LeastSquares(IList<double[]> rows, IList<double> rhs)
        {
            if (rows.Count == 0)
                return null;
            int n = rows[0].Length;
            var ata = new double[n, n];
            var atb = new double[n];
            for (int k = 0; k < rows.Count; k++)
                for (int i = 0; i < n; i++)
                {
                    atb[i] += rows[k][i] * rhs[k];
                    for (int j = 0; j < n; j++)
                        ata[i, j] += rows[k][i] * rows[k][j];
                }
            return Solve(ata, atb);
        }

        /// <summary>
        /// The affine map taking src to dst best: X = a0 x + a1 y + a2, Y = a3 x + a4 y + a5. Null
        /// with fewer than three pairs or when the source points lie on a line.
        /// </summary>
        internal static double[] Affine(IList<(double X, double Y)> src, IList<(double X, double Y)> dst)
        {
            var rows = new List<double[]>();
            foreach (var p in src)
                rows.Add(new[] { p.X, p.Y, 1 });
            var xs = new List<double>();
            var ys = new List<double>();
            foreach (var q in dst)
            {
                xs.Add(q.X);
                ys.Add(q.Y);
            }
            double[] ax = LeastSquares(rows, xs), ay = LeastSquares(rows, ys);
            return ax == null || ay == null ? null : new[] { ax[0], ax[1], ax[2], ay[0], ay[1], ay[2] };
        }

        internal static (double X, double Y) Apply(double[] a, (double X, double Y) p) =>
            (a[0] * p.X + a[1] * p.Y + a[2], a[3] * p.X + a[4] * p.Y + a[5]);

        /// <summary>
        /// The rigid move (a turn of Angle degrees about the origin, then the shift D) taking src to
        /// dst best.
        /// </summary>
        internal static (double Angle, (double X, double Y) D) Rigid(IList<(double X, double Y)> src, IList<(double X, double Y)> dst)
        {
            var cs = Mean(src);
            var cd = Mean(dst);
            double dot = 0, cross = 0;
            for (int i = 0; i < src.Count; i++)
            {
                double ux = src[i].X - cs.X, uy = src[i].Y - cs.Y, vx = dst[i].X - cd.X, vy = dst[i].Y - cd.Y;
                dot += ux * vx + uy * vy;
                cross += ux * vy - uy * vx;
            }
            double angle = Math.Atan2(cross, dot) * 180 / Math.PI;
            var r = Rotate(cs, angle);
            return (angle, (cd.X - r.X, cd.Y - r.Y));
        }

        /// <summary>
        /// The centre of the least-squares circle through points (Fit.Circle); null with fewer than
        /// three points or when they lie on a line.
        /// </summary>
        internal static (double X, double Y)? Circle(IList<(double X, double Y)> points)
        {
            var pts = new List<PointF>();
            foreach (var p in points)
                pts.Add(new PointF((float)p.X, (float)p.Y));
            return Fit.Circle(pts, out float x, out float y, out _) ? (x, y) : ((double, double)?)null;
        }

        /// <summary>
        /// The centre c about which each point i is point 0 turned by angles[i] - angles[0] degrees:
        /// (I - R) c = p_i - R p_0 for every i, in least squares; null when the turns do not fix it.
        /// </summary>
        internal static (double X, double Y)? TurnCentre(IList<(double X, double Y)> points, IList<double> angles)
        {
            var rows = new List<double[]>();
            var rhs = new List<double>();
            for (int i = 1; i < points.Count; i++)
            {
                double rad = (angles[i] - angles[0]) * Math.PI / 180, cos = Math.Cos(rad), sin = Math.Sin(rad);
                var r0 = Rotate(points[0], angles[i] - angles[0]);
                rows.Add(new[] { 1 - cos, sin });
                rhs.Add(points[i].X - r0.X);
                rows.Add(new[] { -sin, 1 - cos });
                rhs.Add(points[i].Y - r0.Y);
            }
            double[] c = LeastSquares(rows, rhs);
            return c == null ? ((double, double)?)null : (c[0], c[1]);
        }

        /// <summary>
        /// +1 when a robot turn turns the image the same way, -1 when the other way: a mirrored
        /// image-to-robot map or a camera carried by the robot reverses it.
        /// </summary>
        internal static int TurnSign(double[] affine, bool eyeInHand) =>
            (affine[0] * affine[4] - affine[1] * affine[3] < 0) != eyeInHand ? -1 : 1;

        internal static (double X, double Y) Rotate((double X, double Y) p, double angle)
        {
            double rad = angle * Math.PI / 180, cos = Math.Cos(rad), sin = Math.Sin(rad);
            return (p.X * cos - p.Y * sin, p.X * sin + p.Y * cos);
        }

        /// <summary>
        /// p turned by angle degrees about c, then moved by d.
        /// </summary>
        internal static (double X, double Y) Move((double X, double Y) p, double angle, (double X, double Y) c, (double X, double Y) d)
        {
            var r = Rotate((p.X - c.X, p.Y - c.Y), angle);
            return (r.X + c.X + d.X, r.Y + c.Y + d.Y);
        }

        internal static (double X, double Y) Mean(IList<(double X, double Y)> points)
        {
            double x = 0, y = 0;
            foreach (var p in points)
            {
                x += p.X;
                y += p.Y;
            }
            return (x / points.Count, y / points.Count);
        }
    }

    internal static class PointIO
    {
        internal static void WritePoint(this BinaryWriter writer, (double X, double Y) p)
        {
            writer.Write(p.X);
            writer.Write(p.Y);
        }

        internal static (double X, double Y) ReadPoint(this BinaryReader reader) => (reader.ReadDouble(), reader.ReadDouble());
    }
}
