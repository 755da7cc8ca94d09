// Stand-in for the native vision library beneath Delta: the circular paper-cup inspection. The
// ring region is unwrapped into a strip, one radial profile (inner to outer radius) a column, all
// round from the x axis, a pixel apart at the middle radius. A column's line profile value is its
// number of samples at or above the line level. Training keeps the line profile of the columns about
// the seam (the centre of gravity of the profile about its highest column); a run takes the target
// count of best matches (least sum of differences), tried BlockShift columns apart, as the seams. Stains are the components of samples below the threshold in the
// stain band (the first StainRegionWidth rows out from the inner radius, all rows for 0), away from
// the seams by more than the stain mask range, of at least the minimum area.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtCirclePaperCupParamCreate() => Handle.New(new CirclePaperCupParam());

        private static int SetPaperCup(void* param, bool valid, Action<CirclePaperCupParam> set) => valid ? Handle.With(param, set) : 0;

        public static int dmvtCirclePaperCupParamSetLineLevel(void* param, byte value) => SetPaperCup(param, true, p => p.LineLevel = value);

        public static int dmvtCirclePaperCupParamSetStainMaskRange(void* param, int value) => SetPaperCup(param, value >= 0, p => p.StainMaskRange = value);

        public static int dmvtCirclePaperCupParamSetTargetCnt(void* param, int value) => SetPaperCup(param, value >= 1, p => p.TargetCnt = value);

        public static int dmvtCirclePaperCupParamSetBlockShift(void* param, int value) => SetPaperCup(param, value >= 1, p => p.BlockShift = value);

        public static int dmvtCirclePaperCupParamSetThreshold(void* param, byte value) => SetPaperCup(param, true, p => p.Threshold = value);

        public static int dmvtCirclePaperCupParamSetStainRegionWidth(void* param, int value) => SetPaperCup(param, value >= 0, p => p.StainWidth = value);

        public static int dmvtCirclePaperCupParamSetMinStainArea(void* param, int value) => SetPaperCup(param, value >= 0, p => p.MinStainArea = value);

        /// <summary>
        /// The ring of the inspection; all 0 leaves none.
        /// </summary>
        public static int dmvtCirclePaperCupParamSetRoi(void* param, int cx, int cy, int inner, int outer) =>
            SetPaperCup(param, inner >= 0 && outer >= inner, p => p.Ring = new[] { cx, cy, inner, outer });

        public static int dmvtCirclePaperCupParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtGetCirclePaperCupParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtCirclePaperCupParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtCirclePaperCupParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// A model of the seam on img; null when the ring is empty or holds no line.
        /// </summary>
        public static void* dmvtCirclePaperCupTrain(void* img, void* param)
        {
            NativeImage image = NativeImage.Of(img);
            CirclePaperCupParam p = Handle.Get<CirclePaperCupParam>(param);
            CirclePaperCupModel model = image != null && p != null ? p.Train(image) : null;
            return model != null ? Handle.New(model) : null;
        }

        public static int dmvtCirclePaperCupModelGetSerializingLen(void* model) => ParamBlock.GetSerializingLen(model);

        public static int dmvtCirclePaperCupModelSerializing(void* model, sbyte* buf) => ParamBlock.Serializing(model, buf);

        /// <summary>
        /// A new model read from the len bytes that Serializing wrote; null when they do not fit.
        /// </summary>
        public static void* dmvtCirclePaperCupModelDeSerializing(int len, sbyte* buf) => DeSerialized(new CirclePaperCupModel(), len, buf);

        public static void dmvtCirclePaperCupModelFree(void* model) => Handle.Free(model);

        public static void* dmvtCirclePaperCupOutputCreate() => Handle.New(new ElemOutput(2));

        public static void dmvtCirclePaperCupOutputFree(void* output) => Handle.Free(output);

        /// <summary>
        /// Inspects the ring moved by (dx, dy) on img; 0 when no seam is found.
        /// </summary>
        public static int dmvtRunCirclePaperCup(void* img, void* param, void* model, float dx, float dy, void* output)
        {
            NativeImage image = NativeImage.Of(img);
            CirclePaperCupParam p = Handle.Get<CirclePaperCupParam>(param);
            CirclePaperCupModel m = Handle.Get<CirclePaperCupModel>(model);
            ElemOutput o = Handle.Get<ElemOutput>(output);
            return image != null && p != null && m != null && o != null && p.Run(image, m, dx, dy, o) ? 1 : 0;
        }

        /// <summary>
        /// The number of seams (kind 0) or stains (kind 1) of the last run.
        /// </summary>
        public static int dmvtCirclePaperCupOutputGetNum(void* output, int kind) => ElemOutput.Num(output, kind);

        /// <summary>
        /// Writes the idx-th record of kind to values: for a seam the centre of its line region on
        /// the middle radius, the centre of its mask region in the stain band, and its angle in
        /// degrees (5 floats); for a stain its centre and area (3 floats).
        /// </summary>
        public static int dmvtCirclePaperCupOutputGetElem(void* output, int kind, int idx, float* values) => ElemOutput.Get(output, kind, idx, values);
    }

    internal sealed class CirclePaperCupModel : ParamBlock
    {
        internal float[] Window = new float[0];

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Window.Length);
            foreach (float v in Window)
                writer.Write(v);
        }

        protected override void Read(BinaryReader reader)
        {
            Window = new float[reader.ReadInt32()];
            for (int i = 0; i < Window.Length; i++)
                Window[i] = reader.ReadSingle();
        }
    }

    internal sealed class CirclePaperCupParam : ParamBlock
    {
        internal int[] Ring = new int[4];
        internal byte LineLevel = 128, Threshold = 64;
        internal int StainMaskRange = 3, TargetCnt = 1, BlockShift = 1, StainWidth, MinStainArea = 1;

        protected override void Write(BinaryWriter writer)
        {
            foreach (int v in Ring.Concat(new[] { StainMaskRange, TargetCnt, BlockShift, StainWidth, MinStainArea }))
                writer.Write(v);
            writer.Write(LineLevel);
            writer.Write(Threshold);
        }

        protected override void Read(BinaryReader reader)
        {
            for (int i = 0; i < Ring.Length; i++)
                Ring[i] = reader.ReadInt32();
            StainMaskRange = reader.ReadInt32();
            TargetCnt = reader.ReadInt32();
            BlockShift = reader.ReadInt32();
            StainWidth = reader.ReadInt32();
            MinStainArea = reader.ReadInt32();
            LineLevel = reader.ReadByte();
            Threshold = reader.ReadByte();
        }

        private List<ScanLine> Strip(NativeImage img, float dx, float dy) =>
            Scan.Arc(img, Ring[0] + dx, Ring[1] + dy, Ring[2], Ring[3], 0, 360, false, 1, 1);

        private float[] LineProfile(List<ScanLine> strip) => strip.Select(line => (float)line.Profile.Count(v => v >= LineLevel)).ToArray();

        private static int Gap(int a, int b, int n) => Math.Min(Math.Abs(a - b), n - Math.Abs(a - b));

        internal CirclePaperCupModel Train(NativeImage img)
        {
            if (Ring[3] <= Ring[2])
                return null;
            float[] profile = LineProfile(Strip(img, 0, 0));
            int n = profile.Length, r = Math.Max(1, StainMaskRange), peak = Array.IndexOf(profile, profile.Max());
            if (profile[peak] == 0 || n < 2 * r + 1)
                return null;
            // The seam is the centre of gravity of the line profile about its highest column.
            Func<int, float> at = j => profile[((peak + j) % n + n) % n];
            int seam = peak + (int)Math.Round(Enumerable.Range(-r, 2 * r + 1).Sum(j => j * at(j)) / Enumerable.Range(-r, 2 * r + 1).Sum(at));
            return new CirclePaperCupModel { Window = Enumerable.Range(seam - peak - r, 2 * r + 1).Select(at).ToArray() };
        }

        internal bool Run(NativeImage img, CirclePaperCupModel model, float dx, float dy, ElemOutput output)
        {
            foreach (List<float[]> list in output.Lists)
                list.Clear();
            if (Ring[3] <= Ring[2] || model.Window.Length == 0)
                return false;
            List<ScanLine> strip = Strip(img, dx, dy);
            float[] profile = LineProfile(strip);
            int n = profile.Length, r = model.Window.Length / 2, rows = strip[0].Profile.Length;
            var seams = new List<int>();
            var scores = from s in Enumerable.Range(0, (n + BlockShift - 1) / BlockShift).Select(k => k * BlockShift)
                         orderby Enumerable.Range(-r, 2 * r + 1).Sum(j => Math.Abs(profile[((s + j) % n + n) % n] - model.Window[j + r]))
                         select s;
            foreach (int s in scores)
                if (seams.Count < TargetCnt && seams.All(q => Gap(q, s, n) > 2 * r))
                    seams.Add(s);
            float cx = Ring[0] + dx, cy = Ring[1] + dy, mid = (Ring[2] + Ring[3]) / 2f;
            rows = StainWidth > 0 ? Math.Min(StainWidth, rows) : rows;
            float band = Ring[2] + (rows - 1) / 2f;
            foreach (int s in seams)
            {
                double a = 2 * Math.PI * s / n;
                output.Lists[0].Add(new[] { (float)Math.Round(cx + mid * Math.Cos(a)), (float)Math.Round(cy + mid * Math.Sin(a)),
                    (float)Math.Round(cx + band * Math.Cos(a)), (float)Math.Round(cy + band * Math.Sin(a)), (float)(360.0 * s / n) });
            }
            var dark = new bool[n * rows];
            for (int k = 0; k < n; k++)
                for (int i = 0; i < rows && seams.All(q => Gap(q, k, n) > StainMaskRange); i++)
                    dark[i * n + k] = strip[k].Profile[i] < Threshold;
            List<Component> parts;
            Labeller.Label(dark, n, rows, true, out parts);
            foreach (Component c in parts.Where(c => c.Area >= MinStainArea))
            {
                double a = 2 * Math.PI * c.CenterX / n, radius = Ring[2] + c.CenterY;
                output.Lists[1].Add(new[] { (float)(cx + radius * Math.Cos(a)), (float)(cy + radius * Math.Sin(a)), c.Area });
            }
            return seams.Count > 0;
        }
    }
}
