// Stand-in for the native vision library beneath Delta: the point filters (brightness, contrast,
// intensity adjustment, gray cutting, gray level assign, region filling) and the relative threshold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtBrightnessParamCreate() => Handle.New(new BrightnessParam());

        public static int dmvtBrightnessParamSetRefValue(void* param, byte value) => Handle.With<BrightnessParam>(param, p => p.Ref = value);

        public static byte dmvtBrightnessParamGetRefValue(void* param) => Handle.Get<BrightnessParam>(param)?.Ref ?? 0;

        public static int dmvtBrightnessParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtBrightnessParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtBrightnessParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtBrightnessParamFree(void* param) => Handle.Free(param);

        public static void* dmvtContrastEnhancementParamCreate() => Handle.New(new ContrastParam());

        public static int dmvtContrastEnhancementParamSetAlpha(void* param, float alpha) => Handle.With<ContrastParam>(param, p => p.Alpha = alpha);

        public static float dmvtContrastEnhancementParamGetAlpha(void* param) => Handle.Get<ContrastParam>(param)?.Alpha ?? 0;

        public static int dmvtContrastEnhancementParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtContrastEnhancementParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtContrastEnhancementParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtContrastEnhancementParamFree(void* param) => Handle.Free(param);

        public static void* dmvtIntensityAdjustmentParamCreate() => Handle.New(new IntensityAdjustmentParam());

        public static int dmvtIntensityAdjustmentParamSetSlope(void* param, float slope) => Handle.With<IntensityAdjustmentParam>(param, p => p.Slope = slope);

        public static int dmvtIntensityAdjustmentParamSetPixelOffset(void* param, short offset) => Handle.With<IntensityAdjustmentParam>(param, p => p.Offset = offset);

        public static float dmvtIntensityAdjustmentParamGetSlope(void* param) => Handle.Get<IntensityAdjustmentParam>(param)?.Slope ?? 0;

        public static short dmvtIntensityAdjustmentParamGetPixelOffset(void* param) => Handle.Get<IntensityAdjustmentParam>(param)?.Offset ?? 0;

        public static int dmvtIntensityAdjustmentParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtIntensityAdjustmentParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtIntensityAdjustmentParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtIntensityAdjustmentParamFree(void* param) => Handle.Free(param);

        public static void* dmvtGrayCutParamCreate() => Handle.New(new GrayCutParam());

        public static int dmvtGrayCutParamSetThresholdType(void* param, en_DMV_THRESHOLD_TYPE type) => Handle.With<GrayCutParam>(param, p => p.Type = type);

        public static int dmvtGrayCutParamSetFindObjectType(void* param, en_DMVT_FILTER_FIND_OBJECT_TYPE type) => Handle.With<GrayCutParam>(param, p => p.Object = type);

        /// <summary>
        /// Rejects a lower bound above the upper one.
        /// </summary>
        public static int dmvtGrayCutParamSetGrayThreshold(void* param, byte lower, byte upper) =>
            lower > upper ? 0 : Handle.With<GrayCutParam>(param, p => { p.Lower = lower; p.Upper = upper; });

        public static en_DMV_THRESHOLD_TYPE dmvtGrayCutParamGetThresholdType(void* param) => Handle.Get<GrayCutParam>(param)?.Type ?? 0;

        public static en_DMVT_FILTER_FIND_OBJECT_TYPE dmvtGrayCutParamGetFindObjectType(void* param) => Handle.Get<GrayCutParam>(param)?.Object ?? 0;

        public static int dmvtGrayCutParamGetGrayThreshold(void* param, ref byte lower, ref byte upper)
        {
            GrayCutParam p = Handle.Get<GrayCutParam>(param);
            if (p == null)
                return 0;
            lower = p.Lower;
            upper = p.Upper;
            return 1;
        }

        public static int dmvtGrayCutParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtGrayCutParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtGrayCutParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtGrayCutParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// The output of a gray level assign run, which also holds its settings: dmvtRunFilter runs
        /// it and it keeps the regions found.
        /// </summary>
        public static void* dmvtGrayLevelAssignCreateOutput(byte gray_lower, byte gray_upper, int check_area, uint area_lower, uint area_upper, int replace, byte new_value) =>
            Handle.New(new GrayLevelAssignOutput
            {
                Lower = gray_lower, Upper = gray_upper, CheckArea = check_area != 0, AreaLower = area_lower, AreaUpper = area_upper,
                Replace = replace != 0, NewValue = new_value
            });

        public static int dmvtGrayLevelAssignOutputGetNum(void* output) => Handle.Get<GrayLevelAssignOutput>(output)?.Regions.Count ?? 0;

        public static int dmvtGrayLevelAssignOutputGetElem(void* output, int idx, ref float x, ref float y, ref int bx, ref int by, ref int bw, ref int bh, ref int area)
        {
            List<Component> regions = Handle.Get<GrayLevelAssignOutput>(output)?.Regions;
            if (regions == null || idx < 0 || idx >= regions.Count)
                return 0;
            Component r = regions[idx];
            x = (float)r.CenterX;
            y = (float)r.CenterY;
            bx = r.MinX;
            by = r.MinY;
            bw = r.MaxX - r.MinX + 1;
            bh = r.MaxY - r.MinY + 1;
            area = r.Area;
            return 1;
        }

        public static void dmvtGrayLevelAssignFreeOutput(void* output) => Handle.Free(output);

        public static void* dmvtRegionFillingParamCreate(int fill_outer, byte value) => Handle.New(new RegionFillingParam { Outer = fill_outer != 0, Value = value });

        public static void dmvtRegionFillingParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// Fills profile (256 bins) with the histogram of the gray pixels in mask and bbox. lower
        /// is the first level at which the cumulative count passes tail_lower per cent of them,
        /// upper the first at which it reaches 100 - tail_upper per cent, and threshold lies
        /// between them at ratio.
        /// </summary>
        public static int dmvtRunRelativeThreshold(void* img, void* mask, void* bbox, double tail_lower, double tail_upper, double ratio,
            uint* profile, ref byte lower, ref byte upper, ref byte threshold)
        {
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            if (region == null || !image.IsGray || profile == null)
                return 0;
            long n = 0, sum = 0;
            int lo = -1, hi = -1;
            for (int g = 0; g < 256; g++)
                profile[g] = 0;
            foreach (var (x, y) in region.Pixels())
            {
                profile[image[x, y]]++;
                n++;
            }
            for (int g = 0; g < 256 && n > 0; g++)
            {
                sum += profile[g];
                if (lo < 0 && sum * 100.0 > tail_lower * n)
                    lo = g;
                if (hi < 0 && sum * 100.0 >= (100 - tail_upper) * n)
                    hi = g;
            }
            if (hi < 0)
                return 0;
            upper = (byte)hi;
            lower = (byte)Math.Min(lo < 0 ? hi : lo, hi);
            threshold = PixelMath.Clamp(lower + ratio * (upper - lower));
            return 1;
        }
    }

    /// <summary>
    /// An in-place map of each byte of the region, which may use the mean of all those bytes.
    /// </summary>
    internal abstract class PointParam : FilterParam
    {
        protected abstract double Map(double v, double mean);

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            var pixels = region.Pixels().ToList();
            double mean = pixels.Sum(p => Enumerable.Range(0, img.Channels).Sum(c => (double)img[p.X, p.Y, c])) / (pixels.Count * img.Channels);
            foreach (var (x, y) in pixels)
                for (int c = 0; c < img.Channels; c++)
                    img[x, y, c] = PixelMath.Clamp(Map(img[x, y, c], mean));
            return true;
        }
    }

    /// <summary>
    /// Shifts the region so that its mean becomes Ref.
    /// </summary>
    internal sealed class BrightnessParam : PointParam
    {
        internal byte Ref = 128;

        protected override void Write(BinaryWriter writer) => writer.Write(Ref);

        protected override void Read(BinaryReader reader) => Ref = reader.ReadByte();

        protected override double Map(double v, double mean) => v + Ref - mean;
    }

    /// <summary>
    /// Stretches the region about its mean by Alpha.
    /// </summary>
    internal sealed class ContrastParam : PointParam
    {
        internal float Alpha = 1;

        protected override void Write(BinaryWriter writer) => writer.Write(Alpha);

        protected override void Read(BinaryReader reader) => Alpha = reader.ReadSingle();

        protected override double Map(double v, double mean) => mean + Alpha * (v - mean);
    }

    internal sealed class IntensityAdjustmentParam : PointParam
    {
        internal float Slope = 1;
        internal short Offset;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Slope);
            writer.Write(Offset);
        }

        protected override void Read(BinaryReader reader)
        {
            Slope = reader.ReadSingle();
            Offset = reader.ReadInt16();
        }

        protected override double Map(double v, double mean) => Slope * v + Offset;
    }

    /// <summary>
    /// Gray pixels in [Lower, Upper] become 255 and the rest 0 for a white object, the other way
    /// round for a black one. AUTO takes the band above the region's mean instead.
    /// </summary>
    internal sealed class GrayCutParam : FilterParam
    {
        internal en_DMV_THRESHOLD_TYPE Type;
        internal en_DMVT_FILTER_FIND_OBJECT_TYPE Object;
        internal byte Lower, Upper = 255;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write((int)Type);
            writer.Write((int)Object);
            writer.Write(Lower);
            writer.Write(Upper);
        }

        protected override void Read(BinaryReader reader)
        {
            Type = (en_DMV_THRESHOLD_TYPE)reader.ReadInt32();
            Object = (en_DMVT_FILTER_FIND_OBJECT_TYPE)reader.ReadInt32();
            Lower = reader.ReadByte();
            Upper = reader.ReadByte();
        }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            if (!img.IsGray)
                return false;
            var pixels = region.Pixels().ToList();
            int lower = Lower, upper = Upper;
            if (Type == en_DMV_THRESHOLD_TYPE.AUTO && pixels.Count > 0)
            {
                lower = (int)pixels.Average(p => img[p.X, p.Y]) + 1;
                upper = 255;
            }
            foreach (var (x, y) in pixels)
                img[x, y] = (img[x, y] >= lower && img[x, y] <= upper) == (Object == en_DMVT_FILTER_FIND_OBJECT_TYPE.WHITE) ? (byte)255 : (byte)0;
            return true;
        }
    }

    /// <summary>
    /// Finds the 8-connected regions of the gray pixels in [Lower, Upper] inside the region, keeps
    /// those whose area is in [AreaLower, AreaUpper] when CheckArea, and paints the kept ones with
    /// NewValue when Replace. It is never serialized.
    /// </summary>
    internal sealed class GrayLevelAssignOutput : FilterParam
    {
        internal byte Lower, Upper, NewValue;
        internal bool CheckArea, Replace;
        internal uint AreaLower, AreaUpper;
        internal List<Component> Regions = new List<Component>();

        protected override void Write(BinaryWriter writer) { }

        protected override void Read(BinaryReader reader) { }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            if (!img.IsGray)
                return false;
            var band = new bool[img.Data.Length];
            foreach (var (x, y) in region.Pixels())
                band[y * img.Width + x] = img[x, y] >= Lower && img[x, y] <= Upper;
            int[] labels = Labeller.Label(band, img.Width, img.Height, true, out List<Component> all);
            Regions = all.FindAll(r => !CheckArea || (r.Area >= AreaLower && r.Area <= AreaUpper));
            for (int i = 0; i < labels.Length && Replace; i++)
                if (labels[i] > 0 && Regions.Contains(all[labels[i] - 1]))
                    img.Data[i] = NewValue;
            return true;
        }
    }

    /// <summary>
    /// Paints Value over the region, or over everything outside it when Outer. It is never
    /// serialized.
    /// </summary>
    internal sealed class RegionFillingParam : FilterParam
    {
        internal bool Outer;
        internal byte Value;

        protected override void Write(BinaryWriter writer) { }

        protected override void Read(BinaryReader reader) { }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                    for (int c = 0; c < img.Channels && region.Contains(x, y) != Outer; c++)
                        img[x, y, c] = Value;
            return true;
        }
    }
}
