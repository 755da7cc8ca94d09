// Stand-in for the native vision library beneath Delta: subtle difference inspection. The
// model is a gray crop of a good image; a run compares each region pixel with the model pixel the
// rigid move brings it from, away from the model's edges, and labels (Labeller) the differences.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtSubtleMatchParamCreate() => Handle.New(new SubtleMatchParam());

        public static int dmvtSubtleMatchParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtSubtleMatchParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtSubtleMatchParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtSubtleMatchParamFree(void* param) => Handle.Free(param);

        public static int dmvtSubtleMatchParamSetSortType(void* param, en_DMVT_SUBTLE_DIFF_SORT_CRITERIA type) => Handle.With<SubtleMatchParam>(param, p => p.SortType = (int)type);

        public static int dmvtSubtleMatchParamSetDefectType(void* param, en_DMVT_SUBTLE_DIFF_DEFECT_TYPE type) => Handle.With<SubtleMatchParam>(param, p => p.DefectType = (int)type);

        public static int dmvtSubtleMatchParamGetDefectType(void* param) => Handle.Get<SubtleMatchParam>(param)?.DefectType ?? 0;

        public static int dmvtSubtleMatchParamSetDefectCount(void* param, int count) => Handle.With<SubtleMatchParam>(param, p => p.DefectCount = count);

        public static int dmvtSubtleMatchParamGetDefectCount(void* param) => Handle.Get<SubtleMatchParam>(param)?.DefectCount ?? 0;

        public static int dmvtSubtleMatchParamSetIgnoreEdgeDist(void* param, byte dist) => Handle.With<SubtleMatchParam>(param, p => p.IgnoreEdgeDist = dist);

        public static byte dmvtSubtleMatchParamGetIgnoreEdgeDist(void* param) => Handle.Get<SubtleMatchParam>(param)?.IgnoreEdgeDist ?? 0;

        public static int dmvtSubtleMatchParamSetAreaRange(void* param, uint lower, uint upper) =>
            Handle.With<SubtleMatchParam>(param, p => { p.AreaLower = lower; p.AreaUpper = upper; });

        public static int dmvtSubtleMatchParamGetAreaRange(void* param, uint* lower, uint* upper) =>
            Handle.With<SubtleMatchParam>(param, p => { *lower = p.AreaLower; *upper = p.AreaUpper; });

        public static int dmvtSubtleMatchParamSetGrayRange(void* param, byte lower, byte upper) =>
            Handle.With<SubtleMatchParam>(param, p => { p.GrayLower = lower; p.GrayUpper = upper; });

        public static int dmvtSubtleMatchParamGetGrayRange(void* param, byte* lower, byte* upper) =>
            Handle.With<SubtleMatchParam>(param, p => { *lower = p.GrayLower; *upper = p.GrayUpper; });

        /// <summary>
        /// The model: img, mask and edge_mask (all of img's size) cut to bbox. Null when they do not
        /// fit, or the mask leaves no pixel of the box.
        /// </summary>
        public static void* dmvtSubtleMatchTrain(void* img, void* mask, void* edge_mask, void* bbox)
        {
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox), edges = NativeRegion.Of(img, edge_mask, bbox);
            if (image == null || !image.IsGray || region == null || edges == null || !region.Pixels().Any())
                return null;
            var m = new SubtleMatchModel { X = region.X0, Y = region.Y0, Width = region.X1 - region.X0, Height = region.Y1 - region.Y0 };
            m.Gray = new byte[m.Width * m.Height];
            m.Mask = new byte[m.Gray.Length];
            m.Edge = new byte[m.Gray.Length];
            for (int y = 0; y < m.Height; y++)
                for (int x = 0; x < m.Width; x++)
                {
                    m.Gray[y * m.Width + x] = image[m.X + x, m.Y + y];
                    m.Mask[y * m.Width + x] = region.Contains(m.X + x, m.Y + y) ? (byte)1 : (byte)0;
                    m.Edge[y * m.Width + x] = edges.Contains(m.X + x, m.Y + y) ? (byte)1 : (byte)0;
                }
            return Handle.New(m);
        }

        public static int dmvtSubtleMatchModelGetSerializingLen(void* model) => ParamBlock.GetSerializingLen(model);

        public static int dmvtSubtleMatchModelSerializing(void* model, sbyte* buf) => ParamBlock.Serializing(model, buf);

        public static void* dmvtSubtleMatchModelDeSerializing(int len, sbyte* buf) => FieldBlock.NewFrom<SubtleMatchModel>(len, buf);

        public static void dmvtSubtleMatchModelFree(void* model) => Handle.Free(model);

        public static void* dmvtSubtleMatchOutputCreate() => Handle.New(new SubtleMatchOutput());

        public static void dmvtSubtleMatchOutputFree(void* output) => Handle.Free(output);

        public static int dmvtSubtleMatchOutputGetSize(void* output) => Handle.Get<SubtleMatchOutput>(output)?.Defects.Count ?? 0;

        /// <summary>
        /// Writes defect idx as 7 ints: centre x, y (rounded half up), box x, y, w, h, area.
        /// </summary>
        public static int dmvtSubtleMatchOutputGetElem(void* output, int idx, int* values)
        {
            SubtleMatchOutput o = Handle.Get<SubtleMatchOutput>(output);
            if (o == null || values == null || idx < 0 || idx >= o.Defects.Count)
                return 0;
            Component c = o.Defects[idx];
            int[] v = { (int)Math.Floor(c.CenterX + 0.5), (int)Math.Floor(c.CenterY + 0.5), c.MinX, c.MinY, c.MaxX - c.MinX + 1, c.MaxY - c.MinY + 1, c.Area };
            for (int i = 0; i < v.Length; i++)
                values[i] = v[i];
            return 1;
        }

        public static int dmvtSubtleMatchOutputGetBoundaryBox(void* output, int* x, int* y, int* w, int* h) =>
            Handle.Get<SubtleMatchOutput>(output)?.Feature?.GetBox(x, y, w, h) ?? 0;

        public static int dmvtSubtleMatchOutputGetFeatureImage(void* output, int len, sbyte* buf) =>
            Handle.Get<SubtleMatchOutput>(output)?.Feature?.CopyTo(len, buf) ?? 0;

        /// <summary>
        /// Compares each region pixel q with the model pixel that the rigid move (q = R(angle)(p - c)
        /// + c + d, as CDmvtRigidTrans) brings there. A pixel differs when the difference, image less
        /// model for WHITE, model less image for BLACK, its size for BOTH, is in the gray range. The
        /// model's edge pixels are those of the edge mask with a 4-neighbour at least GrayLower (1 at
        /// least) off; the pixels nearer than IgnoreEdgeDist to one (in x and in y) are not compared.
        /// The 8-connected parts of the differing pixels are the defects: those in the area range,
        /// sorted, at most DefectCount. The feature image shows the differing pixels in the box.
        /// </summary>
        public static int dmvtRunSubtleMatch(void* img, void* mask, void* bbox, void* param, void* model, void* output,
            float dx, float dy, float angle, float cx, float cy)
        {
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            SubtleMatchParam p = Handle.Get<SubtleMatchParam>(param);
            SubtleMatchModel m = Handle.Get<SubtleMatchModel>(model);
            SubtleMatchOutput o = Handle.Get<SubtleMatchOutput>(output);
            if (image == null || !image.IsGray || region == null || p == null || m == null || o == null)
                return 0;
            bool[] ignored = m.NearEdges(Math.Max(p.GrayLower, (byte)1), p.IgnoreEdgeDist);
            double rad = -angle * Math.PI / 180, cos = Math.Cos(rad), sin = Math.Sin(rad);
            var differs = new bool[image.Width * image.Height];
            foreach (var (x, y) in region.Pixels())
            {
                double ux = x - cx - dx, uy = y - cy - dy;
                int mx = (int)Math.Floor(ux * cos - uy * sin + cx + 0.5) - m.X, my = (int)Math.Floor(ux * sin + uy * cos + cy + 0.5) - m.Y;
                int i = my * m.Width + mx;
                if (mx < 0 || my < 0 || mx >= m.Width || my >= m.Height || m.Mask[i] == 0 || ignored[i])
                    continue;
                int diff = image[x, y] - m.Gray[i];
                int off = p.DefectType == (int)en_DMVT_SUBTLE_DIFF_DEFECT_TYPE.WHITE ? diff :
                    p.DefectType == (int)en_DMVT_SUBTLE_DIFF_DEFECT_TYPE.BLACK ? -diff : Math.Abs(diff);
                differs[y * image.Width + x] = off >= p.GrayLower && off <= p.GrayUpper;
            }
            Labeller.Label(differs, image.Width, image.Height, true, out List<Component> parts);
            o.Feature = new FeatureImage(differs, image.Width, region);
            o.Defects = Blobs.Sort(parts.Where(c => c.Area >= p.AreaLower && c.Area <= p.AreaUpper), p.SortType,
                c => c.Area, c => c.CenterX, c => c.CenterY, c => c.MinX, c => c.MinY, c => c.MaxX - c.MinX, c => c.MaxY - c.MinY)
                .Take(Math.Max(p.DefectCount, 0)).ToList();
            return 1;
        }
    }

    /// <summary>
    /// The subtle match's settings; by default either polarity, differences of 30..255, of any area,
    /// at most 100, 1 pixel off the edges.
    /// </summary>
    internal sealed class SubtleMatchParam : FieldBlock
    {
        internal int SortType, DefectType = (int)en_DMVT_SUBTLE_DIFF_DEFECT_TYPE.BOTH, DefectCount = 100;
        internal byte IgnoreEdgeDist = 1, GrayLower = 30, GrayUpper = 255;
        internal uint AreaLower = 1, AreaUpper = 999999;
    }

    /// <summary>
    /// A trained model: the crop's place and size, and per crop pixel its gray, whether the mask and
    /// the edge mask hold it (1).
    /// </summary>
    internal sealed class SubtleMatchModel : FieldBlock
    {
        internal int X, Y, Width, Height;
        internal byte[] Gray, Mask, Edge;

        /// <summary>
        /// The crop pixels nearer than dist (in x and in y) to an edge pixel: one in the edge mask
        /// with a 4-neighbour in the crop at least step off.
        /// </summary>
        internal bool[] NearEdges(int step, int dist)
        {
            var near = new bool[Gray.Length];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    int i = y * Width + x;
                    bool edge = Edge[i] != 0 && new[] { (x - 1, y), (x + 1, y), (x, y - 1), (x, y + 1) }.Any(n =>
                        n.Item1 >= 0 && n.Item2 >= 0 && n.Item1 < Width && n.Item2 < Height && Math.Abs(Gray[n.Item2 * Width + n.Item1] - Gray[i]) >= step);
                    for (int ny = Math.Max(y - dist + 1, 0); edge && ny < Math.Min(y + dist, Height); ny++)
                        for (int nx = Math.Max(x - dist + 1, 0); nx < Math.Min(x + dist, Width); nx++)
                            near[ny * Width + nx] = true;
                }
            return near;
        }
    }

    /// <summary>
    /// The defects and the feature image of the last run.
    /// </summary>
    internal sealed class SubtleMatchOutput
    {
        internal List<Component> Defects = new List<Component>();
        internal FeatureImage Feature;
    }
}
