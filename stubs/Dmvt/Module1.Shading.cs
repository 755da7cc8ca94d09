// Stand-in for the native vision library beneath Delta: shading correction (also run by the
// managed shading removal) and the subtraction of a register image.
using System;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtShadeCorrectionParamCreate() => Handle.New(new ShadeCorrectionParam());

        public static int dmvtShadeCorrectionParamSetLevel(void* param, int level) => Handle.With<ShadeCorrectionParam>(param, p => p.Level = level);

        public static int dmvtShadeCorrectionParamSetNoise(void* param, byte noise) => Handle.With<ShadeCorrectionParam>(param, p => p.Noise = noise);

        public static int dmvtShadeCorrectionParamSetMode(void* param, en_DMVT_SHADING_CORRECT_MODE mode) => Handle.With<ShadeCorrectionParam>(param, p => p.Mode = mode);

        public static int dmvtShadeCorrectionParamSetFlawType(void* param, en_DMVT_FLAW_COLOR type) => Handle.With<ShadeCorrectionParam>(param, p => p.Flaw = type);

        public static int dmvtShadeCorrectionParamSetMaskSize(void* param, en_DMVT_FILTER_MASK_TYPE size) =>
            Enum.IsDefined(typeof(en_DMVT_FILTER_MASK_TYPE), size) ? Handle.With<ShadeCorrectionParam>(param, p => p.Mask = size) : 0;

        public static int dmvtShadeCorrectionParamGetLevel(void* param) => Handle.Get<ShadeCorrectionParam>(param)?.Level ?? 0;

        public static byte dmvtShadeCorrectionParamGetNoise(void* param) => Handle.Get<ShadeCorrectionParam>(param)?.Noise ?? 0;

        public static en_DMVT_SHADING_CORRECT_MODE dmvtShadeCorrectionParamGetMode(void* param) => Handle.Get<ShadeCorrectionParam>(param)?.Mode ?? 0;

        public static en_DMVT_FLAW_COLOR dmvtShadeCorrectionParamGetFlawType(void* param) => Handle.Get<ShadeCorrectionParam>(param)?.Flaw ?? 0;

        public static en_DMVT_FILTER_MASK_TYPE dmvtShadeCorrectionParamGetMaskSize(void* param) => Handle.Get<ShadeCorrectionParam>(param)?.Mask ?? 0;

        public static int dmvtShadeCorrectionParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtShadeCorrectionParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtShadeCorrectionParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtShadeCorrectionParamFree(void* param) => Handle.Free(param);

        public static void* dmvtSubtractionParamCreate() => Handle.New(new SubtractionParam());

        public static int dmvtSubtractionParamSetXY(void* param, float x, float y) => Handle.With<SubtractionParam>(param, p => { p.X = x; p.Y = y; });

        public static int dmvtSubtractionParamSetOffset(void* param, float x, float y, float theta) =>
            Handle.With<SubtractionParam>(param, p => { p.Dx = x; p.Dy = y; p.Theta = theta; });

        public static int dmvtSubtractionParamSetMethod(void* param, en_DMVT_SUBTRACTION_METHOD method) => Handle.With<SubtractionParam>(param, p => p.Method = method);

        public static int dmvtSubtractionParamSetOpeningCnt(void* param, int count) => count < 0 ? 0 : Handle.With<SubtractionParam>(param, p => p.Openings = count);

        public static int dmvtSubtractionParamGetXY(void* param, ref float x, ref float y)
        {
            SubtractionParam p = Handle.Get<SubtractionParam>(param);
            if (p == null)
                return 0;
            x = p.X;
            y = p.Y;
            return 1;
        }

        public static int dmvtSubtractionParamGetOffset(void* param, ref float x, ref float y, ref float theta)
        {
            SubtractionParam p = Handle.Get<SubtractionParam>(param);
            if (p == null)
                return 0;
            x = p.Dx;
            y = p.Dy;
            theta = p.Theta;
            return 1;
        }

        public static en_DMVT_SUBTRACTION_METHOD dmvtSubtractionParamGetMethod(void* param) => Handle.Get<SubtractionParam>(param)?.Method ?? 0;

        public static int dmvtSubtractionParamGetOpeningCnt(void* param) => Handle.Get<SubtractionParam>(param)?.Openings ?? 0;

        public static int dmvtSubtractionParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtSubtractionParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtSubtractionParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtSubtractionParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// Writes into output, a gray image of src1's size, the difference of src1 and the register
        /// image src2 at each pixel in mask and bbox (the largest over the channels; 0 elsewhere):
        /// |a - b|, a - b or b - a by the method, clamped at 0. src2 is first moved by the offset
        /// (dx, dy, theta in degrees about the point XY), nearest pixel; where it does not reach
        /// the result is 0. Then OpeningCnt 3 x 3 gray openings.
        /// </summary>
        public static int dmvtRunSubtraction(void* src1, void* src2, void* mask, void* bbox, void* param, void* output)
        {
            NativeImage a = NativeImage.Of(src1), b = NativeImage.Of(src2), dst = NativeImage.Of(output);
            NativeRegion region = NativeRegion.Of(src1, mask, bbox);
            SubtractionParam p = Handle.Get<SubtractionParam>(param);
            if (region == null || b == null || p == null || a.Channels != b.Channels || dst == null || !dst.IsGray ||
                dst.Width != a.Width || dst.Height != a.Height)
                return 0;
            double t = -p.Theta * Math.PI / 180, cos = Math.Cos(t), sin = Math.Sin(t);
            Array.Clear(dst.Data, 0, dst.Data.Length);
            foreach (var (x, y) in region.Pixels())
            {
                double u = x - p.X - p.Dx, v = y - p.Y - p.Dy;
                int bx = (int)Math.Round(p.X + cos * u - sin * v), by = (int)Math.Round(p.Y + sin * u + cos * v);
                for (int c = 0; c < a.Channels && bx >= 0 && by >= 0 && bx < b.Width && by < b.Height; c++)
                {
                    int d = a[x, y, c] - b[bx, by, c];
                    d = p.Method == en_DMVT_SUBTRACTION_METHOD.BRIGHT_AND_DARK ? Math.Abs(d) : p.Method == en_DMVT_SUBTRACTION_METHOD.BRIGHT ? d : -d;
                    dst[x, y] = (byte)Math.Max(dst[x, y], d);
                }
            }
            for (int i = 0; i < 2 * p.Openings; i++)
            {
                // An erosion (3 x 3 minimum), then a dilation (3 x 3 maximum).
                NativeImage src = dst.Clone();
                for (int y = 0; y < dst.Height; y++)
                    for (int x = 0; x < dst.Width; x++)
                        dst[x, y] = i % 2 == 0 ? PixelMath.Window(src, x, y, 0, 3).Min() : PixelMath.Window(src, x, y, 0, 3).Max();
            }
            return 1;
        }
    }

    /// <summary>
    /// Flattens the shading of the region: the background of each pixel is the mean or median of
    /// its Mask x Mask window; the deviation from it beyond Noise, of the flaw colour (darker,
    /// brighter or both), is scaled by Level and laid on the mean of the region, per channel.
    /// </summary>
    internal sealed class ShadeCorrectionParam : FilterParam
    {
        internal int Level = 1;
        internal byte Noise;
        internal en_DMVT_FLAW_COLOR Flaw;
        internal en_DMVT_SHADING_CORRECT_MODE Mode;
        internal en_DMVT_FILTER_MASK_TYPE Mask = en_DMVT_FILTER_MASK_TYPE.MASK_3x3;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Level);
            writer.Write(Noise);
            writer.Write((int)Flaw);
            writer.Write((int)Mode);
            writer.Write((int)Mask);
        }

        protected override void Read(BinaryReader reader)
        {
            Level = reader.ReadInt32();
            Noise = reader.ReadByte();
            Flaw = (en_DMVT_FLAW_COLOR)reader.ReadInt32();
            Mode = (en_DMVT_SHADING_CORRECT_MODE)reader.ReadInt32();
            Mask = (en_DMVT_FILTER_MASK_TYPE)reader.ReadInt32();
        }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            NativeImage src = img.Clone();
            var pixels = region.Pixels().ToList();
            for (int c = 0; c < img.Channels && pixels.Count > 0; c++)
            {
                double flat = pixels.Average(q => (double)src[q.X, q.Y, c]);
                foreach (var (x, y) in pixels)
                {
                    byte[] window = PixelMath.Window(src, x, y, c, (int)Mask).OrderBy(v => v).ToArray();
                    double d = src[x, y, c] - (Mode == en_DMVT_SHADING_CORRECT_MODE.MEAN ? window.Average(v => (double)v) : window[window.Length / 2]);
                    double dev = d < -Noise && Flaw != en_DMVT_FLAW_COLOR.BRIGHT ? d + Noise : d > Noise && Flaw != en_DMVT_FLAW_COLOR.DARK ? d - Noise : 0;
                    img[x, y, c] = PixelMath.Clamp(flat + Level * dev);
                }
            }
            return true;
        }
    }

    internal sealed class SubtractionParam : ParamBlock
    {
        internal float X, Y, Dx, Dy, Theta;
        internal en_DMVT_SUBTRACTION_METHOD Method;
        internal int Openings;

        protected override void Write(BinaryWriter writer)
        {
            foreach (float f in new[] { X, Y, Dx, Dy, Theta })
                writer.Write(f);
            writer.Write((int)Method);
            writer.Write(Openings);
        }

        protected override void Read(BinaryReader reader)
        {
            X = reader.ReadSingle();
            Y = reader.ReadSingle();
            Dx = reader.ReadSingle();
            Dy = reader.ReadSingle();
            Theta = reader.ReadSingle();
            Method = (en_DMVT_SUBTRACTION_METHOD)reader.ReadInt32();
            Openings = reader.ReadInt32();
        }
    }
}
