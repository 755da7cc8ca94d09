// Stand-in for the native vision library beneath Delta: the spring inspection. The spring is the
// dark part of the image (below 128) on a bright ground. Its outline is its top edge along x for a
// Horizontal peak direction, its left edge along y for a Vertical one. The outward extremes of the
// outline are the first peaks, the inward ones the second peaks (the valleys between them), after
// the ignored ones at the start or end of each set. A height is a first peak's distance from the
// line through the second peaks either side of it; a thickness, the distance between two neighbouring
// second peaks; a width, between two neighbouring first peaks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtSpringInspectionParamCreate() => Handle.New(new SpringInspectionParam());

        public static int dmvtSpringInspectionParamSetPeakDir(void* param, en_DMVT_SPRING_PEAK_DIR dir) =>
            Enum.IsDefined(typeof(en_DMVT_SPRING_PEAK_DIR), dir) ? Handle.With<SpringInspectionParam>(param, p => p.PeakDir = dir) : 0;

        public static int dmvtSpringInspectionParamSetFirstPeak(void* param, en_DMVT_SPRING_PEAK_IGNORE_DIR dir, ushort num) =>
            Enum.IsDefined(typeof(en_DMVT_SPRING_PEAK_IGNORE_DIR), dir) ? Handle.With<SpringInspectionParam>(param, p => p.Ignore[0] = (dir, num)) : 0;

        public static int dmvtSpringInspectionParamSetSecondPeak(void* param, en_DMVT_SPRING_PEAK_IGNORE_DIR dir, ushort num) =>
            Enum.IsDefined(typeof(en_DMVT_SPRING_PEAK_IGNORE_DIR), dir) ? Handle.With<SpringInspectionParam>(param, p => p.Ignore[1] = (dir, num)) : 0;

        public static int dmvtSpringInspectionParamGetFirstPeak(void* param, out en_DMVT_SPRING_PEAK_IGNORE_DIR dir, out ushort num) =>
            SpringIgnore(param, 0, out dir, out num);

        public static int dmvtSpringInspectionParamGetSecondPeak(void* param, out en_DMVT_SPRING_PEAK_IGNORE_DIR dir, out ushort num) =>
            SpringIgnore(param, 1, out dir, out num);

        private static int SpringIgnore(void* param, int set, out en_DMVT_SPRING_PEAK_IGNORE_DIR dir, out ushort num)
        {
            SpringInspectionParam p = Handle.Get<SpringInspectionParam>(param);
            dir = p?.Ignore[set].Pos ?? 0;
            num = p?.Ignore[set].Num ?? 0;
            return p != null ? 1 : 0;
        }

        public static int dmvtSpringInspectionParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtSpringInspectionParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtSpringInspectionParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtSpringInspectionParamFree(void* param) => Handle.Free(param);

        public static void* dmvtSpringInspectionOutputCreate() => Handle.New(new ElemOutput(3));

        public static void dmvtSpringInspectionOutputFree(void* output) => Handle.Free(output);

        /// <summary>
        /// Measures the spring on img; 0 when img holds none.
        /// </summary>
        public static int dmvtRunSpringInspection(void* img, void* param, void* output)
        {
            NativeImage image = NativeImage.Of(img);
            SpringInspectionParam p = Handle.Get<SpringInspectionParam>(param);
            ElemOutput o = Handle.Get<ElemOutput>(output);
            return image != null && p != null && o != null && p.Run(image, o) ? 1 : 0;
        }

        /// <summary>
        /// The number of heights (kind 0), thicknesses (1) or widths (2) of the last run.
        /// </summary>
        public static int dmvtSpringInspectionOutputGetNum(void* output, int kind) => ElemOutput.Num(output, kind);

        /// <summary>
        /// Writes the idx-th record of kind to values: for a height Fit1, Fit2, the peak, the height,
        /// a, b and the line type (10 floats); for a thickness or width both peaks and the distance
        /// (5 floats).
        /// </summary>
        public static int dmvtSpringInspectionOutputGetElem(void* output, int kind, int idx, float* values) => ElemOutput.Get(output, kind, idx, values);
    }

    /// <summary>
    /// The output of a run that lists records of a few kinds, each record a row of floats.
    /// </summary>
    internal sealed class ElemOutput
    {
        internal readonly List<float[]>[] Lists;

        internal ElemOutput(int kinds)
        {
            Lists = Enumerable.Range(0, kinds).Select(k => new List<float[]>()).ToArray();
        }

        internal static unsafe int Num(void* output, int kind)
        {
            ElemOutput o = Handle.Get<ElemOutput>(output);
            return o != null && kind >= 0 && kind < o.Lists.Length ? o.Lists[kind].Count : 0;
        }

        internal static unsafe int Get(void* output, int kind, int idx, float* values)
        {
            if (values == null || idx < 0 || idx >= Num(output, kind))
                return 0;
            float[] row = Handle.Get<ElemOutput>(output).Lists[kind][idx];
            for (int i = 0; i < row.Length; i++)
                values[i] = row[i];
            return 1;
        }
    }

    internal sealed class SpringInspectionParam : ParamBlock
    {
        internal en_DMVT_SPRING_PEAK_DIR PeakDir;
        internal readonly (en_DMVT_SPRING_PEAK_IGNORE_DIR Pos, ushort Num)[] Ignore = new (en_DMVT_SPRING_PEAK_IGNORE_DIR, ushort)[2];

        protected override void Write(BinaryWriter writer)
        {
            writer.Write((int)PeakDir);
            foreach (var ignore in Ignore)
            {
                writer.Write((int)ignore.Pos);
                writer.Write(ignore.Num);
            }
        }

        protected override void Read(BinaryReader reader)
        {
            PeakDir = (en_DMVT_SPRING_PEAK_DIR)reader.ReadInt32();
            for (int i = 0; i < Ignore.Length; i++)
                Ignore[i] = ((en_DMVT_SPRING_PEAK_IGNORE_DIR)reader.ReadInt32(), reader.ReadUInt16());
        }

        internal bool Run(NativeImage img, ElemOutput output)
        {
            bool horizontal = PeakDir == en_DMVT_SPRING_PEAK_DIR.Horizontal;
            int length = horizontal ? img.Width : img.Height, depth = horizontal ? img.Height : img.Width;
            // The outline in runs of equal depth: first and last position, depth.
            var runs = new List<int[]>();
            for (int pos = 0; pos < length; pos++)
            {
                int edge = 0;
                while (edge < depth && (horizontal ? img[pos, edge] : img[edge, pos]) >= 128)
                    edge++;
                if (edge == depth)
                    continue;
                if (runs.Count > 0 && runs[runs.Count - 1][2] == edge)
                    runs[runs.Count - 1][1] = pos;
                else
                    runs.Add(new[] { pos, pos, edge });
            }
            foreach (List<float[]> list in output.Lists)
                list.Clear();
            var sets = new[] { new List<PointF>(), new List<PointF>() };
            for (int k = 1; k + 1 < runs.Count; k++)
            {
                int d = runs[k][2], before = runs[k - 1][2], after = runs[k + 1][2];
                float mid = (runs[k][0] + runs[k][1]) / 2f;
                if ((d < before && d < after) || (d > before && d > after))
                    sets[d < before ? 0 : 1].Add(horizontal ? new PointF(mid, d) : new PointF(d, mid));
            }
            for (int s = 0; s < 2; s++)
                sets[s] = Ignore[s].Pos == en_DMVT_SPRING_PEAK_IGNORE_DIR.Start ? sets[s].Skip(Ignore[s].Num).ToList() :
                    sets[s].Take(Math.Max(0, sets[s].Count - Ignore[s].Num)).ToList();
            Func<PointF, float> along = p => horizontal ? p.X : p.Y;
            foreach (PointF peak in sets[0])
            {
                List<PointF> before = sets[1].Where(v => along(v) < along(peak)).ToList(), after = sets[1].Where(v => along(v) > along(peak)).ToList();
                if (before.Count == 0 || after.Count == 0)
                    continue;
                PointF[] fit = { before[before.Count - 1], after[0] };
                int type;
                float a, b;
                double A, B, C;
                Fit.Line(fit, out type, out a, out b);
                Fit.Normal(type, a, b, out A, out B, out C);
                output.Lists[0].Add(new[] { fit[0].X, fit[0].Y, fit[1].X, fit[1].Y, peak.X, peak.Y, (float)Math.Abs(A * peak.X + B * peak.Y + C), a, b, type });
            }
            for (int s = 0; s < 2; s++)
                for (int i = 0; i + 1 < sets[1 - s].Count; i++)
                {
                    PointF p = sets[1 - s][i], q = sets[1 - s][i + 1];
                    output.Lists[1 + s].Add(new[] { p.X, p.Y, q.X, q.Y, Scan.Dist(p, q) });
                }
            return runs.Count > 0;
        }
    }
}
