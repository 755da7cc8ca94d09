// Stand-in for the native vision library beneath Delta: the shape finder (dmvtRSF*), and the
// search that the shape sorter runs for each of its models. Training keeps the model's edge points
// (Sobel gradient magnitude at least EdgeThreshold times the largest one, inside the mask and the
// pattern) with their gradient directions, on a pyramid of images halved up to three times. A run
// scores the mean cosine between the model's and the image's gradient directions at every position
// and angle step of the top level, then climbs from the best candidates level by level down to an
// eighth of a pixel, and keeps the matches above Score that lie ObjectDistance apart, up to TargetCnt.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtRSFParamCreate() => Handle.New(new RsfParam());

        public static int dmvtRSFParamSetScore(void* param, float value) => Handle.With<RsfParam>(param, p => p.Score = value);

        public static int dmvtRSFParamSetTargetCnt(void* param, int value) => Handle.With<RsfParam>(param, p => p.TargetCnt = value);

        public static int dmvtRSFParamSetObjectDistance(void* param, int value) => Handle.With<RsfParam>(param, p => p.ObjectDistance = value);

        public static int dmvtRSFParamSetOverlapRatio(void* param, float value) => Handle.With<RsfParam>(param, p => p.OverlapRatio = value);

        public static int dmvtRSFParamSetPolarity(void* param, int ignore) => Handle.With<RsfParam>(param, p => p.IgnorePolarity = ignore != 0);

        public static int dmvtRSFParamSetAngleThreshold(void* param, float min, float max) =>
            Handle.With<RsfParam>(param, p => { p.AngleMin = min; p.AngleMax = max; });

        public static int dmvtRSFParamSetRotateCenter(void* param, int enable, float x, float y) =>
            Handle.With<RsfParam>(param, p => { p.RotateEnable = enable != 0; p.RotateX = x; p.RotateY = y; });

        public static int dmvtRSFParamSetSortCriteria(void* param, en_DMVT_RSF_SORTING_CRITERIA value) => Handle.With<RsfParam>(param, p => p.Sort = (int)value);

        public static int dmvtRSFParamSetSensitive(void* param, st_DMVT_RSF_CONTRAST_SENSITIVE value) =>
            Handle.With<RsfParam>(param, p => p.Insensitive = value == st_DMVT_RSF_CONTRAST_SENSITIVE.INSENSITIVE);

        public static int dmvtRSFParamSetEdgeThreshold(void* param, float value) => Handle.With<RsfParam>(param, p => p.EdgeThreshold = value);

        public static int dmvtRSFParamSetInspectionDeviationThresh(void* param, int value) => Handle.With<RsfParam>(param, p => p.Deviation = value);

        public static int dmvtRSFParamSetSearchTimeout(void* param, int value) => Handle.With<RsfParam>(param, p => p.SearchTimeout = value);

        public static int dmvtRSFParamSetTrainingTimeout(void* param, int value) => Handle.With<RsfParam>(param, p => p.TrainingTimeout = value);

        public static int dmvtRSFParamGetAngleThreshold(void* param, ref float min, ref float max)
        {
            RsfParam p = Handle.Get<RsfParam>(param);
            if (p == null)
                return 0;
            min = p.AngleMin;
            max = p.AngleMax;
            return 1;
        }

        public static int dmvtRSFParamGetRotateCenter(void* param, ref int enable, ref float x, ref float y)
        {
            RsfParam p = Handle.Get<RsfParam>(param);
            if (p == null)
                return 0;
            enable = p.RotateEnable ? 1 : 0;
            x = p.RotateX;
            y = p.RotateY;
            return 1;
        }

        public static int dmvtRSFParamGetEdgeThreshold(void* param, ref float value)
        {
            RsfParam p = Handle.Get<RsfParam>(param);
            if (p == null)
                return 0;
            value = p.EdgeThreshold;
            return 1;
        }

        public static int dmvtRSFParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtRSFParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtRSFParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtRSFParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// A new model from the gray img (the model crop), its mask and pattern (gray images of its
        /// size, or null); null when no edge point passes.
        /// </summary>
        public static void* dmvtRSFTrainModel(void* img, void* mask, void* pattern, void* param)
        {
            RsfParam p = Handle.Get<RsfParam>(param);
            RsfModel model = p == null ? null : RsfModel.Train(NativeImage.Of(img), NativeImage.Of(mask), NativeImage.Of(pattern), p);
            return model == null ? null : Handle.New(model);
        }

        /// <summary>
        /// Where the model's crop lay in the training image; matches map that place into the image.
        /// </summary>
        public static int dmvtRSFModelSetPos(void* model, int x, int y, int w, int h) =>
            Handle.With<RsfModel>(model, m => { m.X = x; m.Y = y; m.W = w; m.H = h; });

        public static int dmvtRSFModelGetSerializingLen(void* model) => ParamBlock.GetSerializingLen(model);

        public static int dmvtRSFModelSerializing(void* model, sbyte* buf) => ParamBlock.Serializing(model, buf);

        public static void* dmvtRSFModelDeSerializing(int len, sbyte* buf) => FromBytes(new RsfModel(), len, buf);

        /// <summary>
        /// A handle of block read from the len bytes at buf, or null when they do not hold one.
        /// </summary>
        private static void* FromBytes(ParamBlock block, int len, sbyte* buf)
        {
            void* handle = Handle.New(block);
            if (ParamBlock.DeSerializing(handle, len, buf) == 1)
                return handle;
            Handle.Free(handle);
            return null;
        }

        public static void dmvtRSFModelFree(void* model) => Handle.Free(model);

        public static void* dmvtRSFOutputCreate() => Handle.New(new RsfOutput());

        /// <summary>
        /// Finds model in the gray img inside bbox where mask is not 0; the matches replace those in
        /// output, ordered by the sort criterion. 0, with no matches, when it cannot run or times out.
        /// </summary>
        public static int dmvtRunRSF(void* img, void* mask, void* bbox, void* param, void* model, void* output)
        {
            RsfParam p = Handle.Get<RsfParam>(param);
            RsfModel m = Handle.Get<RsfModel>(model);
            return RsfOutput.Run(img, mask, bbox, output, (image, region) =>
                p == null || m == null ? null : RsfSearch.Sort(RsfSearch.Find(image, region, p, m, 0), p.Sort));
        }

        public static int dmvtRSFOutputGetNum(void* output) => Handle.Get<RsfOutput>(output)?.Hits.Count ?? 0;

        public static int dmvtRSFOutputGetElem(void* output, int idx, ref float x, ref float y, ref float ox, ref float oy,
            ref float angle, ref float score, ref float scale, ref float dist)
        {
            RsfHit hit = RsfOutput.Hit(output, idx);
            if (hit == null)
                return 0;
            x = hit.X;
            y = hit.Y;
            ox = hit.OriX;
            oy = hit.OriY;
            angle = hit.Angle;
            score = hit.Score;
            scale = 1;
            dist = hit.Dist;
            return 1;
        }

        /// <summary>
        /// The edge points that training would keep from the gray img inside bbox where mask is not
        /// 0, into output; 0 when there are none.
        /// </summary>
        public static int dmvtRSFExtractModelEdge(void* img, void* mask, void* bbox, void* param, void* output)
        {
            RsfParam p = Handle.Get<RsfParam>(param);
            RsfOutput o = Handle.Get<RsfOutput>(output);
            NativeImage image = NativeImage.Of(img);
            NativeRegion r = NativeRegion.Of(img, mask, bbox);
            if (p == null || o == null || image == null || !image.IsGray || r == null || r.X1 <= r.X0 || r.Y1 <= r.Y0)
                return 0;
            var g = GradImage.Of(image, r.X0, r.Y0, r.X1 - r.X0, r.Y1 - r.Y0, r.Contains);
            o.Edges = g.Edges(p.EdgeThreshold, out float contrast).Select(i => (i % g.W + r.X0, i / g.W + r.Y0)).ToList();
            return o.Edges.Count > 0 ? 1 : 0;
        }

        public static int dmvtRSFOutputGetEdgeNum(void* output) => Handle.Get<RsfOutput>(output)?.Edges.Count ?? 0;

        public static int dmvtRSFOutputGetEdge(void* output, int idx, ref int x, ref int y)
        {
            RsfOutput o = Handle.Get<RsfOutput>(output);
            if (o == null || idx < 0 || idx >= o.Edges.Count)
                return 0;
            (x, y) = o.Edges[idx];
            return 1;
        }

        public static void dmvtRSFOutputFree(void* output) => Handle.Free(output);

        /// <summary>
        /// Places the model's edge points by match idx of output in the gray img; each is found when
        /// a pixel within InspectionDeviationThresh of it has the model's edge contrast. A new
        /// contour output, or null.
        /// </summary>
        public static void* dmvtRSFContourInspection(void* img, void* param, void* model, void* output, int idx)
        {
            NativeImage image = NativeImage.Of(img);
            RsfParam p = Handle.Get<RsfParam>(param);
            RsfModel m = Handle.Get<RsfModel>(model);
            RsfHit hit = RsfOutput.Hit(output, idx);
            if (image == null || !image.IsGray || p == null || m == null || hit == null)
                return null;
            var g = GradImage.Of(image, 0, 0, image.Width, image.Height, (x, y) => true);
            RsfLevel level = m.Levels[0];
            double rad = hit.Angle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
            var points = new List<(int X, int Y, bool Found)>();
            for (int i = 0; i < level.Px.Length; i++)
            {
                int x = (int)Math.Round(hit.Cx + c * level.Px[i] - s * level.Py[i]);
                int y = (int)Math.Round(hit.Cy + s * level.Px[i] + c * level.Py[i]);
                bool found = false;
                for (int dy = -p.Deviation; dy <= p.Deviation && !found; dy++)
                    for (int dx = -p.Deviation; dx <= p.Deviation && !found; dx++)
                        found = dx * dx + dy * dy <= p.Deviation * p.Deviation && x + dx >= 0 && x + dx < g.W &&
                            y + dy >= 0 && y + dy < g.H && g.Mag((y + dy) * g.W + x + dx) >= level.Contrast;
                points.Add((x, y, found));
            }
            return Handle.New(points);
        }

        public static int dmvtRSFContourInspectionGetNum(void* contour) => Handle.Get<List<(int X, int Y, bool Found)>>(contour)?.Count ?? 0;

        public static int dmvtRSFContourInspectionGetElem(void* contour, int idx, ref int x, ref int y, ref int exist)
        {
            var points = Handle.Get<List<(int X, int Y, bool Found)>>(contour);
            if (points == null || idx < 0 || idx >= points.Count)
                return 0;
            x = points[idx].X;
            y = points[idx].Y;
            exist = points[idx].Found ? 1 : 0;
            return 1;
        }

        public static void dmvtRSFContourInspectionFreeOutput(void* contour) => Handle.Free(contour);
    }

    internal sealed class RsfParam : ParamBlock
    {
        internal float Score = 0.5f, OverlapRatio = 0.5f, AngleMin = -180, AngleMax = 180, RotateX, RotateY, EdgeThreshold = 0.3f;
        internal int TargetCnt = 1, ObjectDistance = 10, Sort, Deviation = 2, SearchTimeout, TrainingTimeout;
        internal bool IgnorePolarity, RotateEnable, Insensitive;

        internal RsfParam Copy() => (RsfParam)MemberwiseClone();

        protected override void Write(BinaryWriter writer) => Save(writer);

        protected override void Read(BinaryReader reader) => Load(reader);

        internal void Save(BinaryWriter w)
        {
            foreach (float f in new[] { Score, OverlapRatio, AngleMin, AngleMax, RotateX, RotateY, EdgeThreshold })
                w.Write(f);
            foreach (int i in new[] { TargetCnt, ObjectDistance, Sort, Deviation, SearchTimeout, TrainingTimeout })
                w.Write(i);
            w.Write(IgnorePolarity);
            w.Write(RotateEnable);
            w.Write(Insensitive);
        }

        internal void Load(BinaryReader r)
        {
            Score = r.ReadSingle();
            OverlapRatio = r.ReadSingle();
            AngleMin = r.ReadSingle();
            AngleMax = r.ReadSingle();
            RotateX = r.ReadSingle();
            RotateY = r.ReadSingle();
            EdgeThreshold = r.ReadSingle();
            TargetCnt = r.ReadInt32();
            ObjectDistance = r.ReadInt32();
            Sort = r.ReadInt32();
            Deviation = r.ReadInt32();
            SearchTimeout = r.ReadInt32();
            TrainingTimeout = r.ReadInt32();
            IgnorePolarity = r.ReadBoolean();
            RotateEnable = r.ReadBoolean();
            Insensitive = r.ReadBoolean();
        }
    }

    /// <summary>
    /// The edge points of one pyramid level: offsets from the model's centre and unit gradient
    /// directions, in that level's pixels, and the gradient magnitude they passed.
    /// </summary>
    internal sealed class RsfLevel
    {
        internal float Contrast;
        internal float[] Px, Py, Ux, Uy;

        /// <summary>
        /// The distance of the farthest point, at least 1.
        /// </summary>
        internal float Radius => (float)Math.Max(1, Px.Select((x, i) => Math.Sqrt(x * x + Py[i] * Py[i])).Max());

        /// <summary>
        /// The angle step, in degrees, that moves the farthest point by one pixel.
        /// </summary>
        internal float Step => (float)(Math.Atan(1 / Radius) * 180 / Math.PI);
    }

    internal sealed class RsfModel : ParamBlock
    {
        internal int X, Y, W, H;
        internal readonly List<RsfLevel> Levels = new List<RsfLevel>();

        internal static RsfModel Train(NativeImage img, NativeImage mask, NativeImage pattern, RsfParam p)
        {
            Func<NativeImage, bool> fits = m => m == null || (m.IsGray && m.Width == img.Width && m.Height == img.Height);
            if (img == null || !img.IsGray || !fits(mask) || !fits(pattern))
                return null;
            var watch = Stopwatch.StartNew();
            var model = new RsfModel { W = img.Width, H = img.Height };
            var g = GradImage.Of(img, 0, 0, img.Width, img.Height,
                (x, y) => (mask == null || mask[x, y] != 0) && (pattern == null || pattern[x, y] != 0));
            for (float s = 1; ; s *= 2)
            {
                List<int> edges = g.Edges(p.EdgeThreshold, out float contrast);
                if (edges.Count < (s == 1 ? 1 : 8))
                    break;
                // A pixel x of this level covers x s + (s - 1) / 2 of the crop.
                float cx = ((img.Width - 1) / 2f - (s - 1) / 2) / s, cy = ((img.Height - 1) / 2f - (s - 1) / 2) / s;
                model.Levels.Add(new RsfLevel
                {
                    Contrast = contrast,
                    Px = edges.Select(i => i % g.W - cx).ToArray(),
                    Py = edges.Select(i => i / g.W - cy).ToArray(),
                    Ux = edges.Select(i => g.Gx[i] / g.Mag(i)).ToArray(),
                    Uy = edges.Select(i => g.Gy[i] / g.Mag(i)).ToArray(),
                });
                if (model.Levels.Count == 4 || Math.Min(g.W, g.H) < 16)
                    break;
                g = g.Half();
            }
            bool late = p.TrainingTimeout > 0 && watch.ElapsedMilliseconds > p.TrainingTimeout;
            return model.Levels.Count > 0 && !late ? model : null;
        }

        protected override void Write(BinaryWriter writer) => Save(writer);

        protected override void Read(BinaryReader reader) => Load(reader);

        internal void Save(BinaryWriter w)
        {
            foreach (int i in new[] { X, Y, W, H, Levels.Count })
                w.Write(i);
            foreach (RsfLevel level in Levels)
            {
                w.Write(level.Contrast);
                w.Write(level.Px.Length);
                foreach (float[] a in new[] { level.Px, level.Py, level.Ux, level.Uy })
                    foreach (float f in a)
                        w.Write(f);
            }
        }

        internal void Load(BinaryReader r)
        {
            X = r.ReadInt32();
            Y = r.ReadInt32();
            W = r.ReadInt32();
            H = r.ReadInt32();
            Levels.Clear();
            for (int count = r.ReadInt32(); Levels.Count < count;)
            {
                var level = new RsfLevel { Contrast = r.ReadSingle() };
                int n = r.ReadInt32();
                Func<float[]> read = () => Enumerable.Range(0, n).Select(i => r.ReadSingle()).ToArray();
                level.Px = read();
                level.Py = read();
                level.Ux = read();
                level.Uy = read();
                Levels.Add(level);
            }
        }
    }

    /// <summary>
    /// One match: the pose (model centre Cx, Cy in the image, Angle in degrees) and what is reported.
    /// </summary>
    internal sealed class RsfHit
    {
        internal float Cx, Cy, Angle, Score, X, Y, OriX, OriY, Dist;
        internal int Model;

        internal RsfHit Moved(float dx, float dy, float da) => new RsfHit { Cx = Cx + dx, Cy = Cy + dy, Angle = Angle + da, Model = Model };
    }

    internal sealed unsafe class RsfOutput
    {
        internal readonly List<RsfHit> Hits = new List<RsfHit>();
        internal List<(int X, int Y)> Edges = new List<(int X, int Y)>();

        internal static RsfHit Hit(void* output, int idx)
        {
            RsfOutput o = Handle.Get<RsfOutput>(output);
            return o == null || idx < 0 || idx >= o.Hits.Count ? null : o.Hits[idx];
        }

        /// <summary>
        /// Clears output, then fills it with what find gives for the gray img inside bbox where mask
        /// is not 0; 0 when find gives null or there is nothing to search.
        /// </summary>
        internal static int Run(void* img, void* mask, void* bbox, void* output, Func<NativeImage, NativeRegion, List<RsfHit>> find)
        {
            RsfOutput o = Handle.Get<RsfOutput>(output);
            if (o == null)
                return 0;
            o.Hits.Clear();
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            if (image == null || !image.IsGray || region == null || region.X1 <= region.X0 || region.Y1 <= region.Y0)
                return 0;
            List<RsfHit> hits = find(image, region);
            if (hits == null)
                return 0;
            o.Hits.AddRange(hits);
            return 1;
        }
    }

    /// <summary>
    /// A gray image as floats, the pixels a run may use, and its Sobel gradients (0 outside them).
    /// </summary>
    internal sealed class GradImage
    {
        internal readonly int W, H;
        internal readonly float[] Gray, Gx, Gy;
        internal readonly bool[] In;

        private GradImage(int w, int h, float[] gray, bool[] inside)
        {
            W = w;
            H = h;
            Gray = gray;
            In = inside;
            Gx = new float[w * h];
            Gy = new float[w * h];
            Func<int, int, float> at = (x, y) => gray[Math.Min(Math.Max(y, 0), h - 1) * w + Math.Min(Math.Max(x, 0), w - 1)];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    if (inside[y * w + x])
                    {
                        Gx[y * w + x] = at(x + 1, y - 1) + 2 * at(x + 1, y) + at(x + 1, y + 1) - at(x - 1, y - 1) - 2 * at(x - 1, y) - at(x - 1, y + 1);
                        Gy[y * w + x] = at(x - 1, y + 1) + 2 * at(x, y + 1) + at(x + 1, y + 1) - at(x - 1, y - 1) - 2 * at(x, y - 1) - at(x + 1, y - 1);
                    }
        }

        /// <summary>
        /// The w x h part of img from (x0, y0), with the pixels where inside holds.
        /// </summary>
        internal static GradImage Of(NativeImage img, int x0, int y0, int w, int h, Func<int, int, bool> inside)
        {
            var gray = new float[w * h];
            var use = new bool[w * h];
            for (int i = 0; i < gray.Length; i++)
            {
                gray[i] = img[x0 + i % w, y0 + i / w];
                use[i] = inside(x0 + i % w, y0 + i / w);
            }
            return new GradImage(w, h, gray, use);
        }

        /// <summary>
        /// The next pyramid level: each pixel the mean of a 2 x 2 block, usable when any of it is.
        /// </summary>
        internal GradImage Half()
        {
            int w = Math.Max(1, W / 2), h = Math.Max(1, H / 2);
            var gray = new float[w * h];
            var use = new bool[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int x1 = Math.Min(2 * x + 1, W - 1), y1 = Math.Min(2 * y + 1, H - 1);
                    int[] block = { 2 * y * W + 2 * x, 2 * y * W + x1, y1 * W + 2 * x, y1 * W + x1 };
                    gray[y * w + x] = block.Sum(i => Gray[i]) / 4;
                    use[y * w + x] = block.Any(i => In[i]);
                }
            return new GradImage(w, h, gray, use);
        }

        internal float Mag(int i) => (float)Math.Sqrt(Gx[i] * Gx[i] + Gy[i] * Gy[i]);

        /// <summary>
        /// The usable pixels whose magnitude is at least threshold times the largest (contrast).
        /// </summary>
        internal List<int> Edges(float threshold, out float contrast)
        {
            float max = Enumerable.Range(0, W * H).Max(i => Mag(i)), floor = contrast = threshold * max;
            return max <= 0 ? new List<int>() : Enumerable.Range(0, W * H).Where(i => In[i] && Mag(i) >= floor && Mag(i) > 0).ToList();
        }

        /// <summary>
        /// The gradient at (x, y), bilinear between pixels; false outside the image.
        /// </summary>
        internal bool Sample(float x, float y, out float gx, out float gy)
        {
            gx = gy = 0;
            if (!(x >= 0 && y >= 0 && x < W - 1 && y < H - 1))
                return false;
            int x0 = (int)x, y0 = (int)y, i = y0 * W + x0;
            float fx = x - x0, fy = y - y0;
            gx = (Gx[i] * (1 - fx) + Gx[i + 1] * fx) * (1 - fy) + (Gx[i + W] * (1 - fx) + Gx[i + W + 1] * fx) * fy;
            gy = (Gy[i] * (1 - fx) + Gy[i + 1] * fx) * (1 - fy) + (Gy[i + W] * (1 - fx) + Gy[i + W + 1] * fx) * fy;
            return true;
        }
    }

    internal static class RsfSearch
    {
        /// <summary>
        /// The mean over the model's points of the cosine between its gradient direction, turned by
        /// the pose, and the image's there (its absolute value when polarity is ignored); image edges
        /// below the model's contrast count as none unless contrast is insensitive. Gives 0 as soon as
        /// the points left cannot lift the mean above need.
        /// </summary>
        private static float Score(GradImage g, RsfLevel m, RsfParam p, RsfHit pose, float need)
        {
            double rad = pose.Angle * Math.PI / 180;
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad), sum = 0, floor = p.Insensitive ? 1e-3f : m.Contrast;
            int n = m.Px.Length;
            for (int i = 0; i < n; i++)
            {
                if (g.Sample(pose.Cx + c * m.Px[i] - s * m.Py[i], pose.Cy + s * m.Px[i] + c * m.Py[i], out float gx, out float gy))
                {
                    float mag = (float)Math.Sqrt(gx * gx + gy * gy);
                    if (mag >= floor)
                    {
                        float cos = ((c * m.Ux[i] - s * m.Uy[i]) * gx + (s * m.Ux[i] + c * m.Uy[i]) * gy) / mag;
                        sum += p.IgnorePolarity ? Math.Abs(cos) : cos;
                    }
                }
                if (sum + n - 1 - i <= need * n)
                    return 0;
            }
            return sum / n;
        }

        /// <summary>
        /// Moves pose to the best of its neighbours, step pixels and astep degrees away, until none is
        /// better.
        /// </summary>
        private static RsfHit Climb(GradImage g, RsfLevel m, RsfParam p, RsfHit pose, float step, float astep, float lo, float hi)
        {
            pose.Score = Score(g, m, p, pose, -1);
            for (bool moved = true; moved;)
            {
                moved = false;
                RsfHit best = pose;
                for (int k = 0; k < 27; k++)
                {
                    RsfHit next = pose.Moved((k % 3 - 1) * step, (k / 3 % 3 - 1) * step, (k / 9 - 1) * astep);
                    next.Angle = Math.Min(Math.Max(next.Angle, lo), hi);
                    next.Score = Score(g, m, p, next, best.Score);
                    if (next.Score > best.Score)
                        best = next;
                }
                moved = best != pose;
                pose = best;
            }
            return pose;
        }

        /// <summary>
        /// The matches of model m in img inside region, tagged id; null on a timeout.
        /// </summary>
        internal static List<RsfHit> Find(NativeImage img, NativeRegion region, RsfParam p, RsfModel m, int id)
        {
            var watch = Stopwatch.StartNew();
            var levels = new List<GradImage> { GradImage.Of(img, region.X0, region.Y0, region.X1 - region.X0, region.Y1 - region.Y0, region.Contains) };
            while (levels.Count < m.Levels.Count)
                levels.Add(levels[levels.Count - 1].Half());
            int top = m.Levels.Count - 1;
            GradImage g = levels[top];
            RsfLevel model = m.Levels[top];
            float lo = Math.Min(p.AngleMin, p.AngleMax), hi = Math.Max(p.AngleMin, p.AngleMax);
            int steps = (int)Math.Ceiling((hi - lo) / model.Step);
            // The top level scores whole pixels: each angle's points rounded to pixel offsets, against
            // the image's unit gradient directions (0 below the contrast floor). Each usable position
            // keeps its best angle when that scores more than half of Score.
            float floor = p.Insensitive ? 1e-3f : model.Contrast;
            var nx = new float[g.W * g.H];
            var ny = new float[g.W * g.H];
            for (int i = 0; i < nx.Length; i++)
            {
                float mag = g.Mag(i);
                if (mag >= floor && mag > 0)
                {
                    nx[i] = g.Gx[i] / mag;
                    ny[i] = g.Gy[i] / mag;
                }
            }
            int n = model.Px.Length;
            var dx = new int[n];
            var dy = new int[n];
            var ux = new float[n];
            var uy = new float[n];
            var best = new RsfHit[nx.Length];
            for (int k = 0; k <= steps; k++)
            {
                if (p.SearchTimeout > 0 && watch.ElapsedMilliseconds > p.SearchTimeout)
                    return null;
                float angle = steps == 0 ? lo : lo + (hi - lo) * k / steps;
                float c = (float)Math.Cos(angle * Math.PI / 180), s = (float)Math.Sin(angle * Math.PI / 180);
                for (int j = 0; j < n; j++)
                {
                    dx[j] = (int)Math.Round(c * model.Px[j] - s * model.Py[j]);
                    dy[j] = (int)Math.Round(s * model.Px[j] + c * model.Py[j]);
                    ux[j] = c * model.Ux[j] - s * model.Uy[j];
                    uy[j] = s * model.Ux[j] + c * model.Uy[j];
                }
                for (int i = 0; i < nx.Length; i++)
                {
                    if (!g.In[i])
                        continue;
                    int x = i % g.W, y = i / g.W, j;
                    float need = (best[i]?.Score ?? p.Score / 2) * n, sum = 0;
                    for (j = 0; j < n && sum + n - j > need; j++)
                    {
                        int px = x + dx[j], py = y + dy[j];
                        if (px >= 0 && py >= 0 && px < g.W && py < g.H)
                        {
                            float cos = ux[j] * nx[py * g.W + px] + uy[j] * ny[py * g.W + px];
                            sum += p.IgnorePolarity ? Math.Abs(cos) : cos;
                        }
                    }
                    if (j == n && sum > need)
                        best[i] = new RsfHit { Cx = x, Cy = y, Angle = angle, Score = sum / n, Model = id };
                }
            }
            var hits = new List<RsfHit>();
            foreach (RsfHit start in Keep(best.Where(b => b != null), Math.Max(2, model.Radius / 2), 1, 1, 1, 4 * p.TargetCnt + 4))
            {
                RsfHit pose = start;
                for (int l = top; l >= 0; l--)
                {
                    // A pixel x of a level covers 2 x + 1 / 2 of the level below.
                    if (l < top)
                        pose = pose.Moved(pose.Cx + 0.5f, pose.Cy + 0.5f, 0);
                    for (float f = 1; f >= (l == 0 ? 0.125f : 1); f /= 2)
                        pose = Climb(levels[l], m.Levels[l], p, pose, f, m.Levels[l].Step * f, lo, hi);
                }
                if (pose.Score >= p.Score)
                {
                    hits.Add(pose.Moved(region.X0, region.Y0, 0));
                    hits[hits.Count - 1].Score = pose.Score;
                }
            }
            hits = Keep(hits, p.ObjectDistance, p.OverlapRatio, m.W, m.H, p.TargetCnt);
            // The model's centre in the training image, and what a match maps it to.
            float rx = m.X + (m.W - 1) / 2f, ry = m.Y + (m.H - 1) / 2f;
            foreach (RsfHit hit in hits)
            {
                double rad = hit.Angle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
                Func<float, float, (float, float)> map = (x, y) =>
                    ((float)(c * (x - rx) - s * (y - ry) + hit.Cx), (float)(s * (x - rx) + c * (y - ry) + hit.Cy));
                (hit.X, hit.Y) = p.RotateEnable ? map(p.RotateX, p.RotateY) : (hit.Cx, hit.Cy);
                (hit.OriX, hit.OriY) = map(m.X, m.Y);
                hit.Dist = (float)Math.Sqrt(Math.Pow(hit.X - (region.X0 + region.X1 - 1) / 2f, 2) + Math.Pow(hit.Y - (region.Y0 + region.Y1 - 1) / 2f, 2));
            }
            return hits;
        }

        /// <summary>
        /// Best first, the hits at least dist apart whose w x h boxes about their centres overlap
        /// each kept one by no more than overlap of a box; at most count.
        /// </summary>
        internal static List<RsfHit> Keep(IEnumerable<RsfHit> hits, float dist, float overlap, float w, float h, int count)
        {
            var kept = new List<RsfHit>();
            foreach (RsfHit hit in hits.OrderByDescending(x => x.Score))
            {
                if (kept.Count < count && kept.All(k =>
                    Math.Sqrt((k.Cx - hit.Cx) * (k.Cx - hit.Cx) + (k.Cy - hit.Cy) * (k.Cy - hit.Cy)) >= dist &&
                    Math.Max(0, w - Math.Abs(k.Cx - hit.Cx)) * Math.Max(0, h - Math.Abs(k.Cy - hit.Cy)) <= overlap * w * h))
                    kept.Add(hit);
            }
            return kept;
        }

        /// <summary>
        /// The sort keys, ascending, in the numbers of en_DMVT_RSF_SORTING_CRITERIA.
        /// </summary>
        private static readonly Func<RsfHit, float>[] Keys =
        {
            h => -h.Score, h => h.X, h => -h.X, h => h.Y, h => -h.Y, h => h.X + h.Y, h => -h.X - h.Y,
            h => h.Y - h.X, h => h.X - h.Y, h => h.Dist, h => -h.Dist, h => h.Model, h => -h.Model,
        };

        internal static List<RsfHit> Sort(List<RsfHit> hits, int criterion) =>
            hits?.OrderBy(Keys[criterion >= 0 && criterion < Keys.Length ? criterion : 0]).ThenByDescending(h => h.Score).ToList();
    }
}
