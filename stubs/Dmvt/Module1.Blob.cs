// Stand-in for the native vision library beneath Delta: blob analysis. Blobs splits the object
// pixels of a region into blobs with the Labeller and measures each one; the blob run (CDmvtBlob),
// the blob filter (CDmvtBlobFilter) and the blob match (Module1.BlobMatch.cs) share it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtBlobParamCreate() => Handle.New(new BlobParam());

        public static int dmvtBlobParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtBlobParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtBlobParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtBlobParamFree(void* param) => Handle.Free(param);

        public static int dmvtBlobParamSetGrayThresh(void* param, byte lower, byte upper) =>
            Handle.With<BlobParam>(param, p => { p.GrayLower = lower; p.GrayUpper = upper; });

        public static int dmvtBlobParamGetGrayThresh(void* param, byte* lower, byte* upper) =>
            Handle.With<BlobParam>(param, p => { *lower = p.GrayLower; *upper = p.GrayUpper; });

        public static int dmvtBlobParamSetHoleThreshold(void* param, uint lower, uint upper) =>
            Handle.With<BlobParam>(param, p => { p.HoleLower = lower; p.HoleUpper = upper; });

        public static int dmvtBlobParamGetHoleThreshold(void* param, uint* lower, uint* upper) =>
            Handle.With<BlobParam>(param, p => { *lower = p.HoleLower; *upper = p.HoleUpper; });

        public static int dmvtBlobParamSetAreaThresh(void* param, uint lower, uint upper) => BlobRanges.SetArea(param, lower, upper);

        public static int dmvtBlobParamGetAreaThresh(void* param, uint* lower, uint* upper) => BlobRanges.GetArea(param, lower, upper);

        public static int dmvtBlobParamSetPerimeterRange(void* param, uint lower, uint upper) => BlobRanges.SetPerimeter(param, lower, upper);

        public static int dmvtBlobParamGetPerimeterRange(void* param, uint* lower, uint* upper) => BlobRanges.GetPerimeter(param, lower, upper);

        public static int dmvtBlobParamSetRoundnessRange(void* param, double lower, double upper) => BlobRanges.SetRoundness(param, lower, upper);

        public static int dmvtBlobParamGetRoundnessRange(void* param, double* lower, double* upper) => BlobRanges.GetRoundness(param, lower, upper);

        public static int dmvtBlobParamSetMajorAxisLengthRange(void* param, double lower, double upper) => BlobRanges.SetMajorAxis(param, lower, upper);

        public static int dmvtBlobParamGetMajorAxisLengthRange(void* param, double* lower, double* upper) => BlobRanges.GetMajorAxis(param, lower, upper);

        public static int dmvtBlobParamSetSortCriteria(void* param, en_DMVT_BLOB_SORT_TYPE type) => Handle.With<BlobRanges>(param, p => p.SortCriteria = (int)type);

        public static int dmvtBlobParamGetSortCriteria(void* param) => Handle.Get<BlobRanges>(param)?.SortCriteria ?? 0;

        public static int dmvtBlobParamSetColor(void* param, en_DMVT_BLOB_FIND_OBJECT_TYPE type) => Handle.With<BlobParam>(param, p => p.Color = (int)type);

        public static int dmvtBlobParamGetColor(void* param) => Handle.Get<BlobParam>(param)?.Color ?? 0;

        public static int dmvtBlobParamSetMinSegmentLength(void* param, int len) => Handle.With<BlobParam>(param, p => p.MinSegmentLength = len);

        public static int dmvtBlobParamSetFillHoleFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.FillHole, flag);

        public static int dmvtBlobParamSetLabelImageFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.LabelImage, flag);

        public static int dmvtBlobParamSetEightNeighborFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.EightNeighbor, flag);

        public static int dmvtBlobParamSetMinAreaRectFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.MinAreaRect, flag);

        public static int dmvtBlobParamSetFeatureImageFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.FeatureImage, flag);

        public static int dmvtBlobParamSetCalcHistogramFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.CalcHistogram, flag);

        public static int dmvtBlobParamSetIgnoreBoundaryFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.IgnoreBoundary, flag);

        public static int dmvtBlobParamSetFullAngleFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.FullAngle, flag);

        public static int dmvtBlobParamSetBinaryProcessFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.BinaryProcess, flag);

        public static int dmvtBlobParamSetDrawMinAreaRectMaskFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.MinAreaRectMask, flag);

        public static int dmvtBlobParamSetDrawMinAreaRectBinaryImageFlag(void* param, int flag) => BlobParam.Set(param, BlobParam.MinAreaRectBinaryImage, flag);

        public static void* dmvtBlobOutputCreate() => Handle.New(new BlobOutput());

        public static void dmvtBlobOutputFree(void* output)
        {
            Handle.Get<BlobOutput>(output)?.SetRecords(new List<BlobInfo>());
            Handle.Free(output);
        }

        public static int dmvtBlobOutputGetSize(void* output) => Handle.Get<BlobOutput>(output)?.Blobs.Count ?? 0;

        /// <summary>
        /// The record of blob idx in CDmvtBlobElem's layout, owned by output; null when there is none.
        /// </summary>
        public static void* dmvtBlobOutputGetElem(void* output, int idx)
        {
            BlobOutput o = Handle.Get<BlobOutput>(output);
            return o == null || idx < 0 || idx >= o.Blobs.Count ? null : (byte*)o.Records + idx * BlobInfo.RecordSize;
        }

        public static int dmvtBlobOutputGetFeatureRegion(void* output, int* x, int* y, int* w, int* h) =>
            Handle.Get<BlobOutput>(output)?.Feature?.GetBox(x, y, w, h) ?? 0;

        public static int dmvtBlobOutputGetFeatureImage(void* output, int len, sbyte* buf) =>
            Handle.Get<BlobOutput>(output)?.Feature?.CopyTo(len, buf) ?? 0;

        /// <summary>
        /// Paints the pixels of blob idx, moved by (ofs_x, ofs_y), into img with value; only when the
        /// run kept the blobs' pixels (the label image flag).
        /// </summary>
        public static int dmvtBlobOutputDrawRegionImage(void* output, uint idx, void* img, int ofs_x, int ofs_y, byte value)
        {
            BlobOutput o = Handle.Get<BlobOutput>(output);
            NativeImage image = NativeImage.Of(img);
            if (o == null || !o.KeepsPixels || idx >= o.Blobs.Count || image == null || !image.IsGray)
                return 0;
            foreach (int i in o.Blobs[(int)idx].Pixels)
            {
                int x = i % o.Width + ofs_x, y = i / o.Width + ofs_y;
                if (x >= 0 && y >= 0 && x < image.Width && y < image.Height)
                    image[x, y] = value;
            }
            return 1;
        }

        /// <summary>
        /// The blobs of the region's object pixels: pixels in the gray range (nonzero ones in binary
        /// mode) for white objects, the others for black ones; holes filled if asked; labelled 4- or
        /// 8-connected; measured, kept by the ranges and the boundary flag, sorted.
        /// </summary>
        public static int dmvtRunBlob(void* img, void* mask, void* bbox, void* param, void* output)
        {
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            BlobParam p = Handle.Get<BlobParam>(param);
            BlobOutput o = Handle.Get<BlobOutput>(output);
            if (image == null || !image.IsGray || region == null || p == null || o == null)
                return 0;
            bool white = p.Color == (int)en_DMVT_BLOB_FIND_OBJECT_TYPE.WHITE, eight = p.Has(BlobParam.EightNeighbor);
            bool[] fg = Blobs.Foreground(image, region, v =>
                (p.Has(BlobParam.BinaryProcess) ? v != 0 : v >= p.GrayLower && v <= p.GrayUpper) == white);
            if (p.Has(BlobParam.FillHole))
                Blobs.FillHoles(fg, image.Width, image.Height, eight, p.HoleLower, p.HoleUpper);
            List<BlobInfo> blobs = Blobs.Find(fg, image.Width, image.Height, eight, region.Contains,
                p.Has(BlobParam.MinAreaRect), p.Has(BlobParam.FullAngle));
            o.Width = image.Width;
            o.KeepsPixels = p.Has(BlobParam.LabelImage);
            o.Feature = p.Has(BlobParam.FeatureImage) ? new FeatureImage(fg, image.Width, region) : null;
            o.SetRecords(p.Sort(blobs.Where(b => p.Accepts(b) && !(p.Has(BlobParam.IgnoreBoundary) && b.InBoundary))).ToList());
            return 1;
        }

        public static void* dmvtBlobFilterParamCreate() => Handle.New(new BlobFilterParam());

        public static int dmvtBlobFilterParamSet(void* param, int find_white, byte gray_lower, byte gray_upper, uint area_lower, uint area_upper, byte new_gray) =>
            Handle.With<BlobFilterParam>(param, p =>
            {
                p.FindWhite = find_white != 0;
                p.GrayLower = gray_lower;
                p.GrayUpper = gray_upper;
                p.AreaLower = area_lower;
                p.AreaUpper = area_upper;
                p.NewGray = new_gray;
            });

        public static void dmvtBlobFilterParamFree(void* param) => Handle.Free(param);
    }

    /// <summary>
    /// One blob: its component, its pixels (indices y * width + x) and what the blob runs measure.
    /// </summary>
    internal sealed class BlobInfo
    {
        /// <summary>
        /// The bytes of a record in CDmvtBlobElem's layout.
        /// </summary>
        internal const int RecordSize = 68;

        internal readonly Component C;
        internal readonly List<int> Pixels = new List<int>();
        internal int Perimeter;
        internal bool InBoundary;
        internal double Roundness, MajorAxisLength, MajorAxisAngle;
        internal double RectCx, RectCy, RectAngle, RectLongSide, RectShortSide;

        internal BlobInfo(Component c)
        {
            C = c;
        }

        internal int Width => C.MaxX - C.MinX + 1;

        internal int Height => C.MaxY - C.MinY + 1;

        /// <summary>
        /// The record of CDmvtBlobElem: area, perimeter, a one-byte boundary flag and three bytes of
        /// padding, the box as four uints, then ten floats.
        /// </summary>
        internal void WriteRecord(BinaryWriter w)
        {
            w.Write(C.Area);
            w.Write(Perimeter);
            w.Write(InBoundary);
            w.Write(new byte[3]);
            foreach (int v in new[] { C.MinX, C.MinY, Width, Height })
                w.Write((uint)v);
            foreach (double v in new[] { C.CenterX, C.CenterY, Roundness, MajorAxisLength, MajorAxisAngle, RectCx, RectCy, RectAngle, RectShortSide, RectLongSide })
                w.Write((float)v);
        }
    }

    internal static class Blobs
    {
        /// <summary>
        /// True at the region's pixels that isObject takes, row by row over the whole image.
        /// </summary>
        internal static bool[] Foreground(NativeImage img, NativeRegion region, Func<byte, bool> isObject)
        {
            var fg = new bool[img.Width * img.Height];
            foreach (var (x, y) in region.Pixels())
                fg[y * img.Width + x] = isObject(img[x, y]);
            return fg;
        }

        /// <summary>
        /// Fills the holes of fg, the background components (of the other connectivity) that do not
        /// touch the image's border, whose area is in lower..upper.
        /// </summary>
        internal static void FillHoles(bool[] fg, int width, int height, bool eight, uint lower, uint upper)
        {
            int[] labels = Labeller.Label(Array.ConvertAll(fg, f => !f), width, height, !eight, out List<Component> holes);
            for (int i = 0; i < fg.Length; i++)
            {
                Component c = labels[i] == 0 ? null : holes[labels[i] - 1];
                if (c != null && c.MinX > 0 && c.MinY > 0 && c.MaxX < width - 1 && c.MaxY < height - 1 && c.Area >= lower && c.Area <= upper)
                    fg[i] = true;
            }
        }

        /// <summary>
        /// The 4- or 8-connected blobs of fg, measured. A blob is in the boundary when one of its
        /// pixels has a 4-neighbour outside inRegion. The minimum-area rectangle is measured when
        /// minRect is set; the major axis angle is in -90..90 degrees, or 0..360 with fullAngle,
        /// then pointing to the side where the blob reaches farther.
        /// </summary>
        internal static List<BlobInfo> Find(bool[] fg, int width, int height, bool eight, Func<int, int, bool> inRegion, bool minRect, bool fullAngle)
        {
            int[] labels = Labeller.Label(fg, width, height, eight, out List<Component> components);
            List<BlobInfo> blobs = components.Select(c => new BlobInfo(c)).ToList();
            for (int i = 0; i < labels.Length; i++)
                if (labels[i] != 0)
                    blobs[labels[i] - 1].Pixels.Add(i);
            foreach (BlobInfo b in blobs)
                Measure(b, labels, width, height, inRegion, minRect, fullAngle);
            return blobs;
        }

        /// <summary>
        /// Perimeter: the blob's pixels with a 4-neighbour outside it. Major axis: of the ellipse with
        /// the blob's second moments (each pixel a unit square). Roundness: the blob's area as a
        /// percentage of the disc whose diameter is the major axis.
        /// </summary>
        private static void Measure(BlobInfo b, int[] labels, int width, int height, Func<int, int, bool> inRegion, bool minRect, bool fullAngle)
        {
            Component c = b.C;
            double sxx = 0, syy = 0, sxy = 0;
            var corners = new List<(int X, int Y)>();
            foreach (int i in b.Pixels)
            {
                int x = i % width, y = i / width;
                double dx = x - c.CenterX, dy = y - c.CenterY;
                sxx += dx * dx;
                syy += dy * dy;
                sxy += dx * dy;
                bool edge = false;
                foreach (var (nx, ny) in new[] { (x - 1, y), (x + 1, y), (x, y - 1), (x, y + 1) })
                {
                    bool inImage = nx >= 0 && ny >= 0 && nx < width && ny < height;
                    edge |= !inImage || labels[ny * width + nx] != c.Label;
                    b.InBoundary |= !inImage || !inRegion(nx, ny);
                }
                if (edge)
                {
                    b.Perimeter++;
                    // The pixel's corners, in half pixels.
                    corners.AddRange(new[] { (2 * x - 1, 2 * y - 1), (2 * x + 1, 2 * y - 1), (2 * x - 1, 2 * y + 1), (2 * x + 1, 2 * y + 1) });
                }
            }
            double mxx = sxx / c.Area + 1 / 12.0, myy = syy / c.Area + 1 / 12.0, mxy = sxy / c.Area;
            double major = (mxx + myy) / 2 + Math.Sqrt((mxx - myy) * (mxx - myy) / 4 + mxy * mxy);
            b.MajorAxisLength = 4 * Math.Sqrt(major);
            b.Roundness = 100 * 4 * c.Area / (Math.PI * b.MajorAxisLength * b.MajorAxisLength);
            b.MajorAxisAngle = Math.Atan2(2 * mxy, mxx - myy) * 90 / Math.PI;
            if (fullAngle)
            {
                double t = b.MajorAxisAngle * Math.PI / 180;
                double skew = b.Pixels.Sum(i => Math.Pow((i % width - c.CenterX) * Math.Cos(t) + (i / width - c.CenterY) * Math.Sin(t), 3));
                b.MajorAxisAngle = (b.MajorAxisAngle + (skew < 0 ? 180 : 0) + 360) % 360;
            }
            if (minRect)
                MinAreaRect(b, corners);
        }

        /// <summary>
        /// The smallest rectangle around the pixels' corners: one of its sides lies on an edge of
        /// their convex hull. Its angle is the long side's, in -90..90 degrees.
        /// </summary>
        private static void MinAreaRect(BlobInfo b, List<(int X, int Y)> corners)
        {
            List<(int X, int Y)> points = corners.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            var hull = new List<(int X, int Y)>();
            foreach (List<(int X, int Y)> chain in new[] { points, Enumerable.Reverse(points).ToList() })
            {
                int start = hull.Count;
                foreach (var p in chain)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            double best = double.MaxValue;
            for (int i = 0; i < hull.Count; i++)
            {
                var (ax, ay) = hull[i];
                var (bx, by) = hull[(i + 1) % hull.Count];
                double len = Math.Sqrt((bx - ax) * (bx - ax) + (by - ay) * (by - ay)), ux = (bx - ax) / len, uy = (by - ay) / len;
                double u0 = double.MaxValue, u1 = double.MinValue, v0 = double.MaxValue, v1 = double.MinValue;
                foreach (var (px, py) in hull)
                {
                    double u = px * ux + py * uy, v = py * ux - px * uy;
                    u0 = Math.Min(u0, u);
                    u1 = Math.Max(u1, u);
                    v0 = Math.Min(v0, v);
                    v1 = Math.Max(v1, v);
                }
                if ((u1 - u0) * (v1 - v0) >= best)
                    continue;
                best = (u1 - u0) * (v1 - v0);
                double um = (u0 + u1) / 2, vm = (v0 + v1) / 2;
                b.RectCx = (um * ux - vm * uy) / 2;
                b.RectCy = (um * uy + vm * ux) / 2;
                b.RectLongSide = Math.Max(u1 - u0, v1 - v0) / 2;
                b.RectShortSide = Math.Min(u1 - u0, v1 - v0) / 2;
                double angle = u1 - u0 >= v1 - v0 ? Math.Atan2(uy, ux) : Math.Atan2(ux, -uy);
                b.RectAngle = (angle * 180 / Math.PI + 450) % 180 - 90;
            }
        }

        private static long Cross((int X, int Y) o, (int X, int Y) a, (int X, int Y) b) =>
            (long)(a.X - o.X) * (b.Y - o.Y) - (long)(a.Y - o.Y) * (b.X - o.X);

        /// <summary>
        /// Sorts by the sort criteria of the native enums: key criteria / 2, ascending when criteria is
        /// even, descending when odd; unsorted for a criteria with no key.
        /// </summary>
        internal static IEnumerable<T> Sort<T>(IEnumerable<T> items, int criteria, params Func<T, double>[] keys)
        {
            if (criteria < 0 || criteria / 2 >= keys.Length)
                return items;
            return criteria % 2 == 0 ? items.OrderBy(keys[criteria / 2]) : items.OrderByDescending(keys[criteria / 2]);
        }
    }

    /// <summary>
    /// The binary image of a run: 255 on its object pixels, 0 elsewhere, in the region's box.
    /// </summary>
    internal sealed class FeatureImage
    {
        private readonly int X, Y, W, H;
        private readonly byte[] Pixels;

        internal FeatureImage(bool[] fg, int width, NativeRegion region)
        {
            X = region.X0;
            Y = region.Y0;
            W = Math.Max(region.X1 - X, 0);
            H = Math.Max(region.Y1 - Y, 0);
            Pixels = new byte[W * H];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    Pixels[y * W + x] = fg[(Y + y) * width + X + x] ? (byte)255 : (byte)0;
        }

        internal unsafe int GetBox(int* x, int* y, int* w, int* h)
        {
            *x = X;
            *y = Y;
            *w = W;
            *h = H;
            return 1;
        }

        /// <summary>
        /// Copies the image to buf, row by row; 0 unless len is its size.
        /// </summary>
        internal unsafe int CopyTo(int len, sbyte* buf)
        {
            if (buf == null || len != Pixels.Length)
                return 0;
            Marshal.Copy(Pixels, 0, new IntPtr(buf), len);
            return 1;
        }
    }

    /// <summary>
    /// The ranges that keep a blob, and the sort of the kept ones, shared by the blob and the blob
    /// match param blocks.
    /// </summary>
    internal abstract class BlobRanges : FieldBlock
    {
        internal uint AreaLower, AreaUpper = 999999, PerimeterLower, PerimeterUpper = 999999;
        internal double RoundnessLower, RoundnessUpper = 100, MajorAxisLower, MajorAxisUpper = 999999;
        internal int SortCriteria;

        internal bool Accepts(BlobInfo b) =>
            b.C.Area >= AreaLower && b.C.Area <= AreaUpper && b.Perimeter >= PerimeterLower && b.Perimeter <= PerimeterUpper &&
            b.Roundness >= RoundnessLower && b.Roundness <= RoundnessUpper && b.MajorAxisLength >= MajorAxisLower && b.MajorAxisLength <= MajorAxisUpper;

        /// <summary>
        /// By area, centre x or centre y.
        /// </summary>
        internal IEnumerable<T> Sort<T>(IEnumerable<T> items, Func<T, BlobInfo> blob) =>
            Blobs.Sort(items, SortCriteria, t => blob(t).C.Area, t => blob(t).C.CenterX, t => blob(t).C.CenterY);

        internal IEnumerable<BlobInfo> Sort(IEnumerable<BlobInfo> blobs) => Sort(blobs, b => b);

        internal static unsafe int SetArea(void* param, uint lower, uint upper) =>
            Handle.With<BlobRanges>(param, p => { p.AreaLower = lower; p.AreaUpper = upper; });

        internal static unsafe int GetArea(void* param, uint* lower, uint* upper) =>
            Handle.With<BlobRanges>(param, p => { *lower = p.AreaLower; *upper = p.AreaUpper; });

        internal static unsafe int SetPerimeter(void* param, uint lower, uint upper) =>
            Handle.With<BlobRanges>(param, p => { p.PerimeterLower = lower; p.PerimeterUpper = upper; });

        internal static unsafe int GetPerimeter(void* param, uint* lower, uint* upper) =>
            Handle.With<BlobRanges>(param, p => { *lower = p.PerimeterLower; *upper = p.PerimeterUpper; });

        internal static unsafe int SetRoundness(void* param, double lower, double upper) =>
            Handle.With<BlobRanges>(param, p => { p.RoundnessLower = lower; p.RoundnessUpper = upper; });

        internal static unsafe int GetRoundness(void* param, double* lower, double* upper) =>
            Handle.With<BlobRanges>(param, p => { *lower = p.RoundnessLower; *upper = p.RoundnessUpper; });

        internal static unsafe int SetMajorAxis(void* param, double lower, double upper) =>
            Handle.With<BlobRanges>(param, p => { p.MajorAxisLower = lower; p.MajorAxisUpper = upper; });

        internal static unsafe int GetMajorAxis(void* param, double* lower, double* upper) =>
            Handle.With<BlobRanges>(param, p => { *lower = p.MajorAxisLower; *upper = p.MajorAxisUpper; });
    }

    /// <summary>
    /// The blob run's settings. By default white objects of gray 128..255, 8-connected.
    /// </summary>
    internal sealed class BlobParam : BlobRanges
    {
        internal const int FillHole = 1, LabelImage = 2, EightNeighbor = 4, MinAreaRect = 8, FeatureImage = 16, CalcHistogram = 32,
            IgnoreBoundary = 64, FullAngle = 128, BinaryProcess = 256, MinAreaRectMask = 512, MinAreaRectBinaryImage = 1024;

        internal byte GrayLower = 128, GrayUpper = 255;
        internal uint HoleLower, HoleUpper = 999999;
        internal int Color = (int)en_DMVT_BLOB_FIND_OBJECT_TYPE.WHITE, MinSegmentLength;
        internal int Flags = EightNeighbor;

        internal bool Has(int flag) => (Flags & flag) != 0;

        internal static unsafe int Set(void* param, int flag, int on) =>
            Handle.With<BlobParam>(param, p => p.Flags = on != 0 ? p.Flags | flag : p.Flags & ~flag);
    }

    /// <summary>
    /// The blobs of the last run, with their records in unmanaged memory that the output owns.
    /// </summary>
    internal sealed class BlobOutput
    {
        internal List<BlobInfo> Blobs = new List<BlobInfo>();
        internal IntPtr Records;
        internal int Width;
        internal bool KeepsPixels;
        internal FeatureImage Feature;

        internal void SetRecords(List<BlobInfo> blobs)
        {
            Marshal.FreeHGlobal(Records);
            Records = IntPtr.Zero;
            Blobs = blobs;
            if (blobs.Count == 0)
                return;
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
                blobs.ForEach(b => b.WriteRecord(writer));
            Records = Marshal.AllocHGlobal(blobs.Count * BlobInfo.RecordSize);
            Marshal.Copy(stream.ToArray(), 0, Records, blobs.Count * BlobInfo.RecordSize);
        }
    }

    /// <summary>
    /// The blob filter: repaints with NewGray the 8-connected blobs whose area is in range, of the
    /// pixels in the gray range (FindWhite) or outside it.
    /// </summary>
    internal sealed class BlobFilterParam : FilterParam
    {
        internal bool FindWhite = true;
        internal byte GrayLower, GrayUpper = 255, NewGray = 128;
        internal uint AreaLower, AreaUpper = 9999999;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(FindWhite);
            writer.Write(GrayLower);
            writer.Write(GrayUpper);
            writer.Write(NewGray);
            writer.Write(AreaLower);
            writer.Write(AreaUpper);
        }

        protected override void Read(BinaryReader reader)
        {
            FindWhite = reader.ReadBoolean();
            GrayLower = reader.ReadByte();
            GrayUpper = reader.ReadByte();
            NewGray = reader.ReadByte();
            AreaLower = reader.ReadUInt32();
            AreaUpper = reader.ReadUInt32();
        }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            if (!img.IsGray)
                return false;
            bool[] fg = Blobs.Foreground(img, region, v => (v >= GrayLower && v <= GrayUpper) == FindWhite);
            foreach (BlobInfo b in Blobs.Find(fg, img.Width, img.Height, true, region.Contains, false, false))
                if (b.C.Area >= AreaLower && b.C.Area <= AreaUpper)
                    b.Pixels.ForEach(i => img.Data[i] = NewGray);
            return true;
        }
    }
}
