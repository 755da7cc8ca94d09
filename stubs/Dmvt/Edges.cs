// Stand-in for the native vision library beneath Delta: the scan lines laid across a region, the
// edge search along one, and the least-squares line and circle fits. Shared by the edge tracing
// (line and circle fitting), caliper and paper-cup runs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Delta
{
    /// <summary>
    /// One scan line: its gray profile, sampled a pixel apart from Start along the unit vector Dir,
    /// and the edge found on it as a distance from Start (NaN when none).
    /// </summary>
    internal sealed class ScanLine
    {
        internal PointF Start, Dir;
        internal float[] Profile;
        internal float Edge = float.NaN;

        internal PointF At(float t) => new PointF(Start.X + t * Dir.X, Start.Y + t * Dir.Y);
    }

    internal static class Scan
    {
        /// <summary>
        /// Lines along the side p0-p1 of the rectangle with corner p0 (from p1 back when reverse),
        /// shift apart across it toward p3. Each sample is the mean of block lines side by side.
        /// </summary>
        internal static List<ScanLine> Rect(NativeImage img, PointF p0, PointF p1, PointF p3, bool reverse, float block, float shift)
        {
            float len = Dist(p0, p1), width = Dist(p0, p3), half = (Blocks(block) - 1) / 2f;
            PointF d = Unit(p0, p1, len), e = Unit(p0, p3, width);
            var lines = new List<ScanLine>();
            for (float t = Math.Min(half, width / 2); t <= Math.Max(width - half, width / 2) + 1e-3f; t += Math.Max(shift, 0.1f))
            {
                var start = new PointF(p0.X + t * e.X, p0.Y + t * e.Y);
                if (reverse)
                    start = new PointF(start.X + len * d.X, start.Y + len * d.Y);
                lines.Add(Trace(img, start, reverse ? new PointF(-d.X, -d.Y) : d, len, e, block));
            }
            return lines;
        }

        /// <summary>
        /// Radial lines of the ring sector about (cx, cy), from the inner to the outer radius (the
        /// other way when inward), from start to end degrees and shift apart at the middle radius; a
        /// whole ring gets them evenly all round.
        /// </summary>
        internal static List<ScanLine> Arc(NativeImage img, float cx, float cy, float inner, float outer, float start, float end, bool inward, float block, float shift)
        {
            double mid = Math.Max(1, (inner + outer) / 2), span = (end - start) * Math.PI / 180;
            shift = Math.Max(shift, 0.1f);
            bool whole = span >= 2 * Math.PI - 1e-6;
            int n = whole ? Math.Max(1, (int)(2 * Math.PI * mid / shift)) : (int)(Math.Max(0, span) * mid / shift) + 1;
            double step = whole ? 2 * Math.PI / n : shift / mid;
            var lines = new List<ScanLine>();
            for (int k = 0; k < n; k++)
            {
                double a = start * Math.PI / 180 + k * step;
                var d = new PointF((float)Math.Cos(a), (float)Math.Sin(a));
                float r = inward ? outer : inner;
                lines.Add(Trace(img, new PointF(cx + r * d.X, cy + r * d.Y), inward ? new PointF(-d.X, -d.Y) : d,
                    outer - inner, new PointF(-d.Y, d.X), block));
            }
            return lines;
        }

        private static int Blocks(float block) => Math.Max(1, (int)Math.Round(block));

        private static ScanLine Trace(NativeImage img, PointF start, PointF d, float len, PointF e, float block)
        {
            int m = Blocks(block);
            var profile = new float[(int)Math.Floor(len + 1e-3f) + 1];
            for (int i = 0; i < profile.Length; i++)
                for (int j = 0; j < m; j++)
                {
                    float o = j - (m - 1) / 2f;
                    profile[i] += Sample(img, start.X + i * d.X + o * e.X, start.Y + i * d.Y + o * e.Y) / m;
                }
            return new ScanLine { Start = start, Dir = d, Profile = profile };
        }

        /// <summary>
        /// The gray level at (x, y) between the four pixels about it, border clamped; the first
        /// channel of a colour image.
        /// </summary>
        private static float Sample(NativeImage img, float x, float y)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            return (1 - fy) * ((1 - fx) * img.Clamped(x0, y0) + fx * img.Clamped(x0 + 1, y0)) +
                fy * ((1 - fx) * img.Clamped(x0, y0 + 1) + fx * img.Clamped(x0 + 1, y0 + 1));
        }

        internal static float Dist(PointF a, PointF b) => (float)Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));

        private static PointF Unit(PointF a, PointF b, float len) => len > 0 ? new PointF((b.X - a.X) / len, (b.Y - a.Y) / len) : new PointF(1, 0);
    }

    /// <summary>
    /// The edge search on scan lines: their settings (Polarity numbered as CDMVT_EDGE_TRACE_DIR:
    /// light to dark, dark to light, both) and the search.
    /// </summary>
    internal sealed class EdgeSearch
    {
        internal float BlockWidth = 4, BlockShift = 1;
        internal int NoiseLevel = 5, SmoothLevel = 3, EdgeStrength = 50, Polarity;
        internal bool FindThinLine;

        internal void Write(BinaryWriter writer)
        {
            writer.Write(BlockWidth);
            writer.Write(BlockShift);
            writer.Write(NoiseLevel);
            writer.Write(SmoothLevel);
            writer.Write(EdgeStrength);
            writer.Write(Polarity);
            writer.Write(FindThinLine);
        }

        internal void Read(BinaryReader reader)
        {
            BlockWidth = reader.ReadSingle();
            BlockShift = reader.ReadSingle();
            NoiseLevel = reader.ReadInt32();
            SmoothLevel = reader.ReadInt32();
            EdgeStrength = reader.ReadInt32();
            Polarity = reader.ReadInt32();
            FindThinLine = reader.ReadBoolean();
        }

        internal List<ScanLine> Rect(NativeImage img, PointF p0, PointF p1, PointF p3, bool reverse) =>
            Find(Scan.Rect(img, p0, p1, p3, reverse, BlockWidth, BlockShift));

        internal List<ScanLine> Arc(NativeImage img, float cx, float cy, float inner, float outer, float start, float end, bool inward) =>
            Find(Scan.Arc(img, cx, cy, inner, outer, start, end, inward, BlockWidth, BlockShift));

        private List<ScanLine> Find(List<ScanLine> lines)
        {
            foreach (ScanLine line in lines)
                line.Edge = Edge(Smooth(line.Profile));
            return lines;
        }

        /// <summary>
        /// The profile's mean over SmoothLevel samples about each one, fewer at the ends.
        /// </summary>
        private float[] Smooth(float[] p)
        {
            int h = Math.Max(0, SmoothLevel / 2);
            var s = new float[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                int lo = Math.Max(0, i - h), hi = Math.Min(p.Length - 1, i + h);
                for (int j = lo; j <= hi; j++)
                    s[i] += p[j] / (hi - lo + 1);
            }
            return s;
        }

        /// <summary>
        /// The first edge of the polarity whose gradient reaches EdgeStrength, at the centre of
        /// gravity of its gradient run above NoiseLevel; with FindThinLine, the middle between it and
        /// the next edge of the other polarity.
        /// </summary>
        private float Edge(float[] p)
        {
            var g = new float[Math.Max(0, p.Length - 1)];
            for (int i = 0; i < g.Length; i++)
                g[i] = p[i + 1] - p[i];
            int first = Strong(g, 0, Polarity == 0 ? -1 : Polarity == 1 ? 1 : 0);
            if (first < 0)
                return float.NaN;
            int sign = Math.Sign(g[first]), end;
            float pos = Centroid(g, first, sign, out end);
            if (!FindThinLine)
                return pos;
            int second = Strong(g, end, -sign);
            return second < 0 ? float.NaN : (pos + Centroid(g, second, -sign, out end)) / 2;
        }

        /// <summary>
        /// The first gradient from index from on whose strength in the direction sign (either for 0)
        /// reaches EdgeStrength; -1 when none.
        /// </summary>
        private int Strong(float[] g, int from, int sign)
        {
            for (int i = from; i < g.Length; i++)
                if (g[i] != 0 && (sign == 0 ? Math.Abs(g[i]) : sign * g[i]) >= EdgeStrength)
                    return i;
            return -1;
        }

        private float Centroid(float[] g, int i, int sign, out int end)
        {
            int lo = i, hi = i;
            while (lo > 0 && sign * g[lo - 1] > NoiseLevel)
                lo--;
            while (hi + 1 < g.Length && sign * g[hi + 1] > NoiseLevel)
                hi++;
            double sum = 0, moment = 0;
            for (int j = lo; j <= hi; j++)
            {
                sum += sign * g[j];
                moment += sign * g[j] * (j + 0.5);
            }
            end = hi + 1;
            return (float)(moment / sum);
        }
    }

    internal static class Fit
    {
        /// <summary>
        /// The least-squares line through pts, typed as CDMVT_LINE_EQUATION: y = a x + b (1) when
        /// they spread more along x, else x = a y + b (0). False (type 2) for fewer than two distinct
        /// points.
        /// </summary>
        internal static bool Line(IList<PointF> pts, out int type, out float a, out float b)
        {
            double mx, my, sxx, syy, sxy;
            Moments(pts, out mx, out my, out sxx, out syy, out sxy);
            type = 2;
            a = b = 0;
            if (pts.Count < 2 || sxx + syy <= 0)
                return false;
            bool alongX = sxx >= syy;
            double k = sxy / (alongX ? sxx : syy);
            type = alongX ? 1 : 0;
            a = (float)k;
            b = (float)(alongX ? my - k * mx : mx - k * my);
            return true;
        }

        /// <summary>
        /// The line of Line's form as A x + B y + C = 0 with A² + B² = 1.
        /// </summary>
        internal static void Normal(int type, double a, double b, out double A, out double B, out double C)
        {
            double n = Math.Sqrt(a * a + 1);
            A = (type == 1 ? a : 1) / n;
            B = (type == 1 ? -1 : -a) / n;
            C = (type == 1 ? b : -b) / n;
        }

        /// <summary>
        /// The direction of a line of Line's form in degrees from the x axis toward the y axis, in
        /// (-90, 90].
        /// </summary>
        internal static float Angle(int type, double a)
        {
            double deg = Math.Atan(a) * 180 / Math.PI;
            deg = type == 1 ? deg : 90 - deg;
            return (float)(deg > 90 ? deg - 180 : deg);
        }

        /// <summary>
        /// The least-squares circle through pts, from the algebraic fit of x² + y² + D x + E y + F.
        /// False for fewer than three points or points on a line.
        /// </summary>
        internal static bool Circle(IList<PointF> pts, out float cx, out float cy, out float r)
        {
            double mx, my, suu, svv, suv, suuu = 0, svvv = 0, suvv = 0, svuu = 0;
            Moments(pts, out mx, out my, out suu, out svv, out suv);
            foreach (PointF p in pts)
            {
                double u = p.X - mx, v = p.Y - my;
                suuu += u * u * u;
                svvv += v * v * v;
                suvv += u * v * v;
                svuu += v * u * u;
            }
            double det = suu * svv - suv * suv;
            cx = cy = r = 0;
            if (pts.Count < 3 || det <= 1e-9 * (suu + svv) * (suu + svv))
                return false;
            double ru = (suuu + suvv) / 2, rv = (svvv + svuu) / 2;
            double uc = (ru * svv - rv * suv) / det, vc = (rv * suu - ru * suv) / det;
            cx = (float)(mx + uc);
            cy = (float)(my + vc);
            r = (float)Math.Sqrt(uc * uc + vc * vc + (suu + svv) / pts.Count);
            return true;
        }

        /// <summary>
        /// The mean of pts and the sums of the products of their offsets from it.
        /// </summary>
        private static void Moments(IList<PointF> pts, out double mx, out double my, out double sxx, out double syy, out double sxy)
        {
            mx = my = sxx = syy = sxy = 0;
            foreach (PointF p in pts)
            {
                mx += p.X;
                my += p.Y;
            }
            mx /= Math.Max(1, pts.Count);
            my /= Math.Max(1, pts.Count);
            foreach (PointF p in pts)
            {
                sxx += (p.X - mx) * (p.X - mx);
                syy += (p.Y - my) * (p.Y - my);
                sxy += (p.X - mx) * (p.Y - my);
            }
        }
    }
}
