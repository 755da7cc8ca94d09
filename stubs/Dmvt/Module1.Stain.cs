// Stand-in for the native vision library beneath Delta: stain search. Blocks stepped over the
// region whose mean gray differs from the region's mean by the threshold are flagged; touching
// flagged blocks (Labeller) make one stain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtStainParamCreate() => Handle.New(new StainParam());

        public static int dmvtStainParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtStainParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtStainParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtStainParamFree(void* param) => Handle.Free(param);

        public static int dmvtStainParamSetSortCriteria(void* param, en_DMVT_ALGO_STAIN_SORTING_CRITERIA type) => Handle.With<StainParam>(param, p => p.SortCriteria = (int)type);

        public static int dmvtStainParamGetSortCriteria(void* param) => Handle.Get<StainParam>(param)?.SortCriteria ?? 0;

        public static int dmvtStainParamSetScanType(void* param, en_DMVT_ALGO_STAIN_SCAN_TYPE type) => Handle.With<StainParam>(param, p => p.ScanType = (int)type);

        public static int dmvtStainParamGetScanType(void* param) => Handle.Get<StainParam>(param)?.ScanType ?? 0;

        public static int dmvtStainParamSetThreshold(void* param, byte strength) => Handle.With<StainParam>(param, p => p.Threshold = strength);

        public static byte dmvtStainParamGetThreshold(void* param) => Handle.Get<StainParam>(param)?.Threshold ?? 0;

        public static int dmvtStainParamSetBlockSize(void* param, int width, int height) =>
            Handle.With<StainParam>(param, p => { p.BlockWidth = width; p.BlockHeight = height; });

        public static int dmvtStainParamGetBlockSize(void* param, int* width, int* height) =>
            Handle.With<StainParam>(param, p => { *width = p.BlockWidth; *height = p.BlockHeight; });

        public static int dmvtStainParamSetBlockShift(void* param, int shift) => Handle.With<StainParam>(param, p => p.BlockShift = shift);

        public static int dmvtStainParamGetBlockShift(void* param) => Handle.Get<StainParam>(param)?.BlockShift ?? 0;

        public static int dmvtStainParamSetTargetCnt(void* param, int count) => Handle.With<StainParam>(param, p => p.TargetCnt = count);

        public static int dmvtStainParamGetTargetCnt(void* param) => Handle.Get<StainParam>(param)?.TargetCnt ?? 0;

        public static int dmvtStainParamSetMinArea(void* param, int area) => Handle.With<StainParam>(param, p => p.MinArea = area);

        public static int dmvtStainParamGetMinArea(void* param) => Handle.Get<StainParam>(param)?.MinArea ?? 0;

        public static int dmvtStainParamSetProcessBoundaryFlag(void* param, int flag) => Handle.With<StainParam>(param, p => p.ProcessBoundary = flag != 0);

        public static void* dmvtStainOutputCreate() => Handle.New(new List<Stain>());

        public static void dmvtStainOutputFree(void* output) => Handle.Free(output);

        public static int dmvtStainOutputGetSize(void* output) => Handle.Get<List<Stain>>(output)?.Count ?? 0;

        public static int dmvtStainOutputGetElem(void* output, int idx, float* x, float* y, int* area, int* total_area, int* blocks)
        {
            List<Stain> stains = Handle.Get<List<Stain>>(output);
            if (stains == null || idx < 0 || idx >= stains.Count)
                return 0;
            Stain s = stains[idx];
            *x = (float)s.C.CenterX;
            *y = (float)s.C.CenterY;
            *area = s.C.Area;
            *total_area = s.TotalArea;
            *blocks = s.Blocks;
            return 1;
        }

        /// <summary>
        /// Steps BlockWidth x BlockHeight blocks by BlockShift over the region's box. A block counts
        /// when all its pixels are in the region, or with ProcessBoundary when one is (its mean then
        /// of those). It is flagged when its mean is below (DARK), above (BRIGHT) or off (BOTH) the
        /// region's mean by at least Threshold. The 4-connected parts of the flagged pixels are the
        /// stains: centre, area, total area of their blocks and block count; those of MinArea,
        /// sorted, at most TargetCnt.
        /// </summary>
        public static int dmvtRunStain(void* img, void* mask, void* bbox, void* param, void* output)
        {
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            StainParam p = Handle.Get<StainParam>(param);
            List<Stain> stains = Handle.Get<List<Stain>>(output);
            Stats all = Stats.Of(img, mask, bbox);
            if (p == null || stains == null || all == null || p.BlockWidth <= 0 || p.BlockHeight <= 0)
                return 0;
            var flagged = new bool[image.Width * image.Height];
            var blocks = new List<(int First, int Count)>();
            int step = Math.Max(p.BlockShift, 1);
            for (int by = region.Y0; by < region.Y1; by += step)
                for (int bx = region.X0; bx < region.X1; bx += step)
                {
                    var pixels = new List<int>();
                    for (int y = by; y < by + p.BlockHeight; y++)
                        for (int x = bx; x < bx + p.BlockWidth; x++)
                            if (region.Contains(x, y))
                                pixels.Add(y * image.Width + x);
                    if (pixels.Count == 0 || (!p.ProcessBoundary && pixels.Count < p.BlockWidth * p.BlockHeight))
                        continue;
                    double diff = pixels.Average(i => (double)image.Data[i]) - all.Mean;
                    double off = p.ScanType == (int)en_DMVT_ALGO_STAIN_SCAN_TYPE.DARK ? -diff :
                        p.ScanType == (int)en_DMVT_ALGO_STAIN_SCAN_TYPE.BRIGHT ? diff : Math.Abs(diff);
                    if (off < p.Threshold)
                        continue;
                    pixels.ForEach(i => flagged[i] = true);
                    blocks.Add((pixels[0], pixels.Count));
                }
            int[] labels = Labeller.Label(flagged, image.Width, image.Height, false, out List<Component> parts);
            List<Stain> found = parts.Select(c => new Stain { C = c }).ToList();
            foreach (var (first, count) in blocks)
            {
                found[labels[first] - 1].TotalArea += count;
                found[labels[first] - 1].Blocks++;
            }
            stains.Clear();
            stains.AddRange(Blobs.Sort(found.Where(s => s.C.Area >= p.MinArea), p.SortCriteria, s => s.C.Area, s => s.C.CenterX, s => s.C.CenterY)
                .Take(Math.Max(p.TargetCnt, 0)));
            return 1;
        }
    }

    /// <summary>
    /// The stain search's settings; by default 8 x 8 blocks stepped by 4, either polarity, 20 gray
    /// levels off the mean.
    /// </summary>
    internal sealed class StainParam : FieldBlock
    {
        internal int SortCriteria, ScanType = (int)en_DMVT_ALGO_STAIN_SCAN_TYPE.BOTH;
        internal byte Threshold = 20;
        internal int BlockWidth = 8, BlockHeight = 8, BlockShift = 4, TargetCnt = 100, MinArea;
        internal bool ProcessBoundary;
    }

    /// <summary>
    /// One stain: the component of its pixels, the summed pixel counts of its blocks and their number.
    /// </summary>
    internal sealed class Stain
    {
        internal Component C;
        internal int TotalArea, Blocks;
    }
}
