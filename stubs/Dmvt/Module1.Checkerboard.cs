// Stand-in for the native vision library beneath Delta: the checkerboard corner finder, the
// camera calibration on it (features, per-cell mapping table to an ideal grid, bilinear de-warp)
// and the checkerboard mapper (the corners with their board positions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtCamCaliFeatureParamCreate() => Handle.New(new CheckerboardParam());

        public static void* dmvtCamCaliTableParamCreate() => Handle.New(new CamCaliTableParam());

        public static void* dmvtCamCaliWarpParamCreate() => Handle.New(new CamCaliWarpParam());

        public static void* dmvtCamCaliFeatureOutputCreate() => Handle.New(new CornerGrid());

        public static void* dmvtCamCaliTableOutputCreate() => Handle.New(new CornerGrid());

        public static void dmvtCamCaliFeatureParamFree(void* p) => Handle.Free(p);

        public static void dmvtCamCaliTableParamFree(void* p) => Handle.Free(p);

        public static void dmvtCamCaliWarpParamFree(void* p) => Handle.Free(p);

        public static void dmvtCamCaliFearureOutputFree(void* p) => Handle.Free(p);

        public static void dmvtCamCaliTableOutputFree(void* p) => Handle.Free(p);

        public static void dmvtCamCaliWarpOutputFree(void* p) => Handle.Free(p);

        public static int dmvtCamCaliFeatureParamSet(uint nc, uint nr, void* p) => Handle.With<CheckerboardParam>(p, g => (g.Cols, g.Rows) = ((int)nc, (int)nr));

        public static int dmvtCamCaliFeatureParamGet(out uint nc, out uint nr, void* p)
        {
            CheckerboardParam g = Handle.Get<CheckerboardParam>(p);
            (nc, nr) = g == null ? (0u, 0u) : ((uint)g.Cols, (uint)g.Rows);
            return g == null ? 0 : 1;
        }

        public static int dmvtCamCaliTableBlockSizeSet(void* p, float size) => Handle.With<CamCaliTableParam>(p, t => t.Block = size);

        public static int dmvtCamCaliTableCalibrationTypeSet(void* p, en_DMVT_CALI_TYPE type) => Handle.With<CamCaliTableParam>(p, t => t.Type = type);

        public static int dmvtCamCaliParamGetSerializingLen(void* p) => ParamBlock.GetSerializingLen(p);

        public static int dmvtCamCaliParamSerializing(void* p, sbyte* buf) => ParamBlock.Serializing(p, buf);

        public static int dmvtCamCaliParamDeSerializing(void* p, int len, sbyte* buf) => ParamBlock.DeSerializing(p, len, buf);

        public static int dmvtCamCaliOutputGetSerializingLen(void* o) => ParamBlock.GetSerializingLen(o);

        public static int dmvtCamCaliOutputSerializing(void* o, sbyte* buf) => ParamBlock.Serializing(o, buf);

        public static int dmvtCamCaliOutputDeSerializing(void* o, int len, sbyte* buf) => ParamBlock.DeSerializing(o, len, buf);

        /// <summary>
        /// Finds the param's Cols x Rows inner corners in img into the feature output, each with its
        /// grid index (column, row) as board position; 0 (output unchanged) unless exactly that many
        /// are found.
        /// </summary>
        public static int dmvtCamCaliRunFeature(void* img, void* param, void* output)
        {
            NativeImage image = NativeImage.Of(img);
            CheckerboardParam g = Handle.Get<CheckerboardParam>(param);
            CornerGrid o = Handle.Get<CornerGrid>(output);
            var corners = image == null || g == null || o == null ? null : Checkerboard.Find(image, g.Cols, g.Rows);
            if (corners == null)
                return 0;
            o.Set(g.Cols, corners, (i, j) => (i, j));
            return 1;
        }

        /// <summary>
        /// The mapping table from the found corners to the ideal grid: for CAM the least-squares
        /// affine grid through the corners (pixels), for WORLD the grid of BlockSize with the board's
        /// outer corner at the origin. Each cell maps bilinearly between its four corners.
        /// </summary>
        public static int dmvtCamCaliRunTable(void* feature, void* param, void* table)
        {
            CornerGrid f = Handle.Get<CornerGrid>(feature);
            CamCaliTableParam p = Handle.Get<CamCaliTableParam>(param);
            CornerGrid t = Handle.Get<CornerGrid>(table);
            if (f == null || p == null || t == null || f.Image.Length == 0)
                return 0;
            double[] ideal = p.Type == en_DMVT_CALI_TYPE.CAM ? PointFit.Affine(f.Board, f.Image) : Checkerboard.BoardGrid(p.Block);
            if (ideal == null)
                return 0;
            t.Set(f.Cols, f.Image, (i, j) => PointFit.Apply(ideal, (i, j)));
            return 1;
        }

        /// <summary>
        /// A new image of img's size: each pixel, taken as a point of the ideal grid, is found in
        /// its cell (the nearest border cell outside the grid), carried to img through the cell's
        /// four corners and read there bilinearly.
        /// </summary>
        public static void* dmvtCamCaliRunWarp(void* img, void* param, void* table)
        {
            NativeImage src = NativeImage.Of(img);
            CornerGrid t = Handle.Get<CornerGrid>(table);
            if (src == null || t == null || t.Image.Length == 0 || Handle.Get<CamCaliWarpParam>(param) == null)
                return null;
            int cols = t.Cols, rows = t.Image.Length / cols;
            double[] toGrid = PointFit.Affine(t.Board, t.Image.Select((p, k) => ((double)(k % cols), (double)(k / cols))).ToList());
            var dst = new NativeImage(src.Width, src.Height, src.Channels);
            for (int y = 0; y < dst.Height; y++)
                for (int x = 0; x < dst.Width; x++)
                {
                    var g = PointFit.Apply(toGrid, (x, y));
                    int i = Math.Min(Math.Max((int)Math.Floor(g.X), 0), cols - 2), j = Math.Min(Math.Max((int)Math.Floor(g.Y), 0), rows - 2);
                    double s = g.X - i, u = g.Y - j;
                    var (p00, p10, p01, p11) = (t.Image[j * cols + i], t.Image[j * cols + i + 1], t.Image[(j + 1) * cols + i], t.Image[(j + 1) * cols + i + 1]);
                    double sx = (1 - u) * ((1 - s) * p00.X + s * p10.X) + u * ((1 - s) * p01.X + s * p11.X);
                    double sy = (1 - u) * ((1 - s) * p00.Y + s * p10.Y) + u * ((1 - s) * p01.Y + s * p11.Y);
                    for (int c = 0; c < src.Channels; c++)
                        dst[x, y, c] = Checkerboard.Bilinear(src, sx, sy, c);
                }
            return Handle.New(dst);
        }

        public static void* dmvtCheckerboardMapperParamCreate() => Handle.New(new CheckerboardParam());

        public static void dmvtCheckerboardMapperParamFree(void* p) => Handle.Free(p);

        public static int dmvtCheckerboardMapperParamSet(void* p, int nc, int nr, float block) =>
            Handle.With<CheckerboardParam>(p, g => (g.Cols, g.Rows, g.Block) = (nc, nr, block));

        public static int dmvtCheckerboardMapperParamGet(void* p, out int nc, out int nr, out float block)
        {
            CheckerboardParam g = Handle.Get<CheckerboardParam>(p);
            (nc, nr, block) = g == null ? (0, 0, 0f) : (g.Cols, g.Rows, g.Block);
            return g == null ? 0 : 1;
        }

        public static int dmvtCheckerboardMapperParamGetSerializingLen(void* p) => ParamBlock.GetSerializingLen(p);

        public static int dmvtCheckerboardMapperParamSerializing(void* p, sbyte* buf) => ParamBlock.Serializing(p, buf);

        public static int dmvtCheckerboardMapperParamDeSerializing(void* p, int len, sbyte* buf) => ParamBlock.DeSerializing(p, len, buf);

        /// <summary>
        /// A new model of the param's Cols x Rows inner corners found in img, each with its board
        /// position in BlockSize units; null unless exactly that many are found.
        /// </summary>
        public static void* dmvtCheckerboardMapperTrain(void* img, void* param)
        {
            NativeImage image = NativeImage.Of(img);
            CheckerboardParam g = Handle.Get<CheckerboardParam>(param);
            var corners = image == null || g == null ? null : Checkerboard.Find(image, g.Cols, g.Rows);
            if (corners == null)
                return null;
            var model = new CornerGrid();
            model.Set(g.Cols, corners, (i, j) => PointFit.Apply(Checkerboard.BoardGrid(g.Block), (i, j)));
            return Handle.New(model);
        }

        public static void dmvtCheckerboardMapperModelFree(void* model) => Handle.Free(model);

        public static int dmvtCheckerboardMapperModelGetSerializingLen(void* model) => ParamBlock.GetSerializingLen(model);

        public static int dmvtCheckerboardMapperModelSerializing(void* model, sbyte* buf) => ParamBlock.Serializing(model, buf);

        /// <summary>
        /// A new model read from the len bytes that dmvtCheckerboardMapperModelSerializing wrote.
        /// </summary>
        public static void* dmvtCheckerboardMapperModelDeSerializing(int len, sbyte* buf) => CaliRead<CornerGrid>(len, buf);
    }

    /// <summary>
    /// The inner-corner counts of a checkerboard (columns, rows; 13 x 9 until set) and its block size.
    /// </summary>
    internal sealed class CheckerboardParam : ParamBlock
    {
        internal int Cols = 13, Rows = 9;
        internal float Block = 5;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Cols);
            writer.Write(Rows);
            writer.Write(Block);
        }

        protected override void Read(BinaryReader reader)
        {
            Cols = reader.ReadInt32();
            Rows = reader.ReadInt32();
            Block = reader.ReadSingle();
        }
    }

    internal sealed class CamCaliTableParam : ParamBlock
    {
        internal float Block = 5;
        internal en_DMVT_CALI_TYPE Type;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Block);
            writer.Write((int)Type);
        }

        protected override void Read(BinaryReader reader)
        {
            Block = reader.ReadSingle();
            Type = (en_DMVT_CALI_TYPE)reader.ReadInt32();
        }
    }

    /// <summary>
    /// The de-warp has no settings: it always reads bilinearly into an image of the source's size.
    /// </summary>
    internal sealed class CamCaliWarpParam : ParamBlock
    {
        protected override void Write(BinaryWriter writer) { }

        protected override void Read(BinaryReader reader) { }
    }

    /// <summary>
    /// Checkerboard corners row by row, Cols to a row, each with its image position and its board
    /// position: the features (grid index), the mapping table (ideal grid) and the mapper's model.
    /// </summary>
    internal sealed class CornerGrid : ParamBlock
    {
        internal int Cols;
        internal (double X, double Y)[] Image = new (double X, double Y)[0], Board = new (double X, double Y)[0];

        internal void Set(int cols, (double X, double Y)[] image, Func<int, int, (double X, double Y)> board)
        {
            Cols = cols;
            Image = image;
            Board = image.Select((p, k) => board(k % cols, k / cols)).ToArray();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Cols);
            writer.Write(Image.Length);
            for (int k = 0; k < Image.Length; k++)
            {
                writer.WritePoint(Image[k]);
                writer.WritePoint(Board[k]);
            }
        }

        protected override void Read(BinaryReader reader)
        {
            Cols = reader.ReadInt32();
            int count = reader.ReadInt32();
            Image = new (double X, double Y)[count];
            Board = new (double X, double Y)[count];
            for (int k = 0; k < count; k++)
            {
                Image[k] = reader.ReadPoint();
                Board[k] = reader.ReadPoint();
            }
        }
    }

    internal static class Checkerboard
    {
        internal static byte Bilinear(NativeImage img, double x, double y, int c)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            double fx = x - x0, fy = y - y0;
            double v = (1 - fy) * ((1 - fx) * img.Clamped(x0, y0, c) + fx * img.Clamped(x0 + 1, y0, c)) +
                fy * ((1 - fx) * img.Clamped(x0, y0 + 1, c) + fx * img.Clamped(x0 + 1, y0 + 1, c));
            return (byte)Math.Round(v);
        }

        /// <summary>
        /// The board position of grid index (i, j) for blocks of size b: ((i + 1) b, (j + 1) b), with
        /// the board's outer corner at the origin.
        /// </summary>
        internal static double[] BoardGrid(double b) => new[] { b, 0, b, 0, b, b };

        /// <summary>
        /// The cols x rows inner corners of the checkerboard in img, row by row from the top left,
        /// in pixel-centre coordinates; null unless exactly that many are found. Each lattice point
        /// between pixels scores |q1 + q4 - q2 - q3| - |q1 - q4| - |q2 - q3| over the sums q of the
        /// 2 x 2 pixel blocks above left, above right, below left and below right of it: positive
        /// only where dark and light blocks cross, 0 or less along a straight edge. The points above
        /// a quarter of the best score group into corners at their score-weighted centres; the
        /// corners sort into rows by y, each row by x.
        /// </summary>
        internal static (double X, double Y)[] Find(NativeImage img, int cols, int rows)
        {
            const int r = 2;
            int w = img.Width, h = img.Height;
            var score = new double[w * h];
            double best = 0;
            for (int y = r; y <= h - r; y++)
                for (int x = r; x <= w - r; x++)
                {
                    double q1 = Block(img, x - r, y - r, r), q2 = Block(img, x, y - r, r), q3 = Block(img, x - r, y, r), q4 = Block(img, x, y, r);
                    double v = Math.Abs(q1 + q4 - q2 - q3) - Math.Abs(q1 - q4) - Math.Abs(q2 - q3);
                    score[y * w + x] = v;
                    best = Math.Max(best, v);
                }
            if (best <= 0)
                return null;
            int[] labels = Labeller.Label(score.Select(v => v > best / 4).ToArray(), w, h, true, out List<Component> parts);
            if (parts.Count != cols * rows)
                return null;
            var sums = new double[parts.Count, 3];
            for (int k = 0; k < labels.Length; k++)
                if (labels[k] > 0)
                {
                    sums[labels[k] - 1, 0] += score[k] * (k % w);
                    sums[labels[k] - 1, 1] += score[k] * (k / w);
                    sums[labels[k] - 1, 2] += score[k];
                }
            var corners = Enumerable.Range(0, parts.Count).Select(i => (X: sums[i, 0] / sums[i, 2] - 0.5, Y: sums[i, 1] / sums[i, 2] - 0.5));
            return corners.OrderBy(p => p.Y).Select((p, k) => (p, k / cols)).GroupBy(e => e.Item2)
                .SelectMany(row => row.Select(e => e.p).OrderBy(p => p.X)).ToArray();
        }

        /// <summary>
        /// The sum of the gray values (the mean of the channels) of the n x n pixels from (x0, y0).
        /// </summary>
        private static double Block(NativeImage img, int x0, int y0, int n)
        {
            double sum = 0;
            for (int y = y0; y < y0 + n; y++)
                for (int x = x0; x < x0 + n; x++)
                    for (int c = 0; c < img.Channels; c++)
                        sum += (double)img[x, y, c] / img.Channels;
            return sum;
        }
    }
}
