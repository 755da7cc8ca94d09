// Stand-in for the native vision library beneath Delta: the caliper tool. Its three regions come
// in as rectangles (a corner and the ends of the two sides from it, 6 floats each); each is scanned
// across its second side, so its first side lies along the edge it looks for. Regions 1 and 2 find
// the two edges to measure between, region 3 the base line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Delta
{
    public enum en_DMVT_CALIPER_TOOL_OBJECT_TYPE { BLACK = 0, WHITE }
    public enum en_DMVT_CALIPER_TOOL_SEARCH_DIR { INWARD = 0, OUTWARD }

    public static unsafe partial class Module1
    {
        /// <summary>
        /// A model of the edge search in each region: toward the middle of regions 1 and 2 for
        /// INWARD, away from it for OUTWARD; light to dark into a BLACK object, dark to light into a
        /// WHITE one. Null unless each region finds its edge on img.
        /// </summary>
        public static void* dmvtCaliperToolTrain(void* img, float* rects, en_DMVT_CALIPER_TOOL_OBJECT_TYPE type, en_DMVT_CALIPER_TOOL_SEARCH_DIR dir)
        {
            NativeImage image = NativeImage.Of(img);
            if (image == null || rects == null)
                return null;
            PointF[] r = CaliperModel.Points(rects);
            PointF middle = new PointF((r[1].X + r[2].X + r[4].X + r[5].X) / 4, (r[1].Y + r[2].Y + r[4].Y + r[5].Y) / 4);
            var model = new CaliperModel();
            for (int i = 0; i < 3; i++)
            {
                PointF c = new PointF((r[3 * i + 1].X + r[3 * i + 2].X) / 2, (r[3 * i + 1].Y + r[3 * i + 2].Y) / 2);
                bool toward = (middle.X - c.X) * (r[3 * i + 2].X - r[3 * i].X) + (middle.Y - c.Y) * (r[3 * i + 2].Y - r[3 * i].Y) >= 0;
                model.Reverse[i] = toward == (dir == en_DMVT_CALIPER_TOOL_SEARCH_DIR.OUTWARD);
                model.Polarity[i] = (int)type ^ (int)dir;
            }
            return model.Search(image, r).All(pts => pts.Count >= 2) ? Handle.New(model) : null;
        }

        public static int dmvtCaliperToolModelGetSerializingLen(void* model) => ParamBlock.GetSerializingLen(model);

        public static int dmvtCaliperToolModelSerializing(void* model, sbyte* buf) => ParamBlock.Serializing(model, buf);

        /// <summary>
        /// A new model read from the len bytes that Serializing wrote; null when they do not fit.
        /// </summary>
        public static void* dmvtCaliperToolModelDeSerializing(int len, sbyte* buf) => DeSerialized(new CaliperModel(), len, buf);

        /// <summary>
        /// A handle of block with the len bytes in buf read into it; null when they do not fit it.
        /// </summary>
        private static void* DeSerialized(ParamBlock block, int len, sbyte* buf)
        {
            void* handle = Handle.New(block);
            if (ParamBlock.DeSerializing(handle, len, buf) == 1)
                return handle;
            Handle.Free(handle);
            return null;
        }

        public static void dmvtCaliperToolModelFree(void* model) => Handle.Free(model);

        public static void* dmvtCaliperToolOutputCreate() => Handle.New(new CaliperOutput());

        public static void dmvtCaliperToolOutputFree(void* output) => Handle.Free(output);

        public static void* dmvtCaliperToolBaseLineCreate() => Handle.New(new CaliperBaseLine());

        public static void dmvtCaliperToolBaseLineFree(void* baseline) => Handle.Free(baseline);

        /// <summary>
        /// Fits a line to the edges of each region. The measuring line runs through the middle of
        /// Point1 and Point2 (the centres of the edges of regions 1 and 2, on their lines),
        /// perpendicular to the base line; Node1 and Node2 are where it meets the lines of regions 1
        /// and 2. 0 when a region has too few edges or the measuring line misses a line.
        /// </summary>
        public static int dmvtRunCaliperTool(void* img, float* rects, void* model, void* output, void* baseline)
        {
            NativeImage image = NativeImage.Of(img);
            CaliperModel m = Handle.Get<CaliperModel>(model);
            CaliperOutput o = Handle.Get<CaliperOutput>(output);
            CaliperBaseLine b = Handle.Get<CaliperBaseLine>(baseline);
            if (image == null || rects == null || m == null || o == null || b == null)
                return 0;
            o.Valid = b.Valid = false;
            o.Points = m.Search(image, CaliperModel.Points(rects));
            var lines = new double[3][];
            for (int i = 0; i < 3; i++)
            {
                int type;
                float a, c;
                double A, B, C;
                if (!Fit.Line(o.Points[i], out type, out a, out c))
                    return 0;
                Fit.Normal(type, a, c, out A, out B, out C);
                lines[i] = new[] { A, B, C };
                float angle = Fit.Angle(type, a);
                if (i == 2)
                    b.Values = new[] { (float)A, (float)B, (float)C, angle, angle > 0 ? angle - 90 : angle + 90 };
            }
            b.Valid = true;
            PointF p1 = CaliperOutput.Foot(o.Points[0], lines[0]), p2 = CaliperOutput.Foot(o.Points[1], lines[1]);
            PointF mid = new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
            double nx = lines[2][0], ny = lines[2][1];
            var nodes = new PointF[2];
            for (int i = 0; i < 2; i++)
            {
                double along = lines[i][0] * nx + lines[i][1] * ny;
                if (Math.Abs(along) < 1e-6)
                    return 0;
                double s = -(lines[i][0] * mid.X + lines[i][1] * mid.Y + lines[i][2]) / along;
                nodes[i] = new PointF((float)(mid.X + s * nx), (float)(mid.Y + s * ny));
            }
            o.Values = new[] { (float)-ny, (float)nx, (float)(ny * mid.X - nx * mid.Y), Scan.Dist(nodes[0], nodes[1]),
                nodes[0].X, nodes[0].Y, nodes[1].X, nodes[1].Y, p1.X, p1.Y, p2.X, p2.Y };
            o.Valid = true;
            return 1;
        }

        /// <summary>
        /// Writes a, b and c of the measuring line a x + b y + c = 0, the distance, Node1, Node2,
        /// Point1 and Point2 (12 floats) to values.
        /// </summary>
        public static int dmvtCaliperToolOutputGet(void* output, float* values) => Copy(Handle.Get<CaliperOutput>(output), values);

        /// <summary>
        /// Writes a, b and c of the base line a x + b y + c = 0 (a² + b² = 1), its angle and the angle
        /// perpendicular to it, in degrees (5 floats), to values.
        /// </summary>
        public static int dmvtCaliperToolBaseLineGet(void* baseline, float* values) => Copy(Handle.Get<CaliperBaseLine>(baseline), values);

        private static int Copy(CaliperResult result, float* values)
        {
            if (result == null || !result.Valid || values == null)
                return 0;
            for (int i = 0; i < result.Values.Length; i++)
                values[i] = result.Values[i];
            return 1;
        }

        /// <summary>
        /// Writes the edge points of region (0 to 2) of the last run as x, y pairs to xy (unless
        /// null) and returns their number.
        /// </summary>
        public static int dmvtCaliperToolOutputGetPoints(void* output, int region, float* xy)
        {
            CaliperOutput o = Handle.Get<CaliperOutput>(output);
            if (o == null || o.Points == null || region < 0 || region >= o.Points.Length)
                return 0;
            List<PointF> pts = o.Points[region];
            for (int i = 0; xy != null && i < pts.Count; i++)
            {
                xy[2 * i] = pts[i].X;
                xy[2 * i + 1] = pts[i].Y;
            }
            return pts.Count;
        }
    }

    internal sealed class CaliperModel : ParamBlock
    {
        internal readonly bool[] Reverse = new bool[3];
        internal readonly int[] Polarity = new int[3];

        protected override void Write(BinaryWriter writer)
        {
            for (int i = 0; i < 3; i++)
            {
                writer.Write(Reverse[i]);
                writer.Write(Polarity[i]);
            }
        }

        protected override void Read(BinaryReader reader)
        {
            for (int i = 0; i < 3; i++)
            {
                Reverse[i] = reader.ReadBoolean();
                Polarity[i] = reader.ReadInt32();
            }
        }

        internal static unsafe PointF[] Points(float* rects)
        {
            var pts = new PointF[9];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = new PointF(rects[2 * i], rects[2 * i + 1]);
            return pts;
        }

        /// <summary>
        /// The edge points of each region, its lines laid across its second side.
        /// </summary>
        internal List<PointF>[] Search(NativeImage img, PointF[] r)
        {
            var found = new List<PointF>[3];
            for (int i = 0; i < 3; i++)
                found[i] = new EdgeSearch { Polarity = Polarity[i] }.Rect(img, r[3 * i], r[3 * i + 2], r[3 * i + 1], Reverse[i])
                    .Where(line => !float.IsNaN(line.Edge)).Select(line => line.At(line.Edge)).ToList();
            return found;
        }
    }

    internal abstract class CaliperResult
    {
        internal bool Valid;
        internal float[] Values;
    }

    internal sealed class CaliperOutput : CaliperResult
    {
        internal List<PointF>[] Points;

        /// <summary>
        /// The foot on the line A x + B y + C = 0 (A² + B² = 1) of the centre of pts.
        /// </summary>
        internal static PointF Foot(List<PointF> pts, double[] line)
        {
            double x = pts.Average(p => p.X), y = pts.Average(p => p.Y), d = line[0] * x + line[1] * y + line[2];
            return new PointF((float)(x - d * line[0]), (float)(y - d * line[1]));
        }
    }

    internal sealed class CaliperBaseLine : CaliperResult
    {
    }
}
