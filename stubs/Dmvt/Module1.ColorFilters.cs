// Stand-in for the native vision library beneath Delta: the colour filters (colour to gray,
// colour cutting, colour distance) and Bayer demosaicing.
using System;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtColorToGrayParamCreate() => Handle.New(new ColorToGrayParam());

        public static int dmvtColorToGrayParamSetChannelType(void* param, en_DMVT_EXTRACT_CHANNEL_TYPE type) => Handle.With<ColorToGrayParam>(param, p => p.Channel = type);

        public static en_DMVT_EXTRACT_CHANNEL_TYPE dmvtColorToGrayParamGetChannelType(void* param) => Handle.Get<ColorToGrayParam>(param)?.Channel ?? 0;

        public static int dmvtColorToGrayParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtColorToGrayParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtColorToGrayParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtColorToGrayParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// Writes the chosen channel (the luminance for GRAY) of each pixel in mask and bbox into
        /// output, a gray image of img's size; a gray img is copied as it is.
        /// </summary>
        public static int dmvtRunColorToGray(void* img, void* mask, void* bbox, void* param, void* output)
        {
            NativeImage image = NativeImage.Of(img), gray = NativeImage.Of(output);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            ColorToGrayParam p = Handle.Get<ColorToGrayParam>(param);
            if (region == null || p == null || !IsGrayOfSize(gray, image))
                return 0;
            foreach (var (x, y) in region.Pixels())
                gray[x, y] = image.IsGray ? image[x, y] : p.Channel == en_DMVT_EXTRACT_CHANNEL_TYPE.GRAY ?
                    PixelMath.Luma(image[x, y, 0], image[x, y, 1], image[x, y, 2]) : image[x, y, (int)p.Channel];
            return 1;
        }

        public static void* dmvtColorCutParamCreate() => Handle.New(new ColorCutParam());

        public static int dmvtColorCutParamSetColorSpace(void* param, int space) => Handle.With<ColorCutParam>(param, p => p.Space = space);

        public static int dmvtColorCutParamGetColorSpace(void* param) => Handle.Get<ColorCutParam>(param)?.Space ?? 0;

        public static int dmvtColorCutParamSetObjectType(void* param, en_DMVT_FILTER_FIND_OBJECT_TYPE type) => Handle.With<ColorCutParam>(param, p => p.Object = type);

        public static en_DMVT_FILTER_FIND_OBJECT_TYPE dmvtColorCutParamGetObjectType(void* param) => Handle.Get<ColorCutParam>(param)?.Object ?? 0;

        /// <summary>
        /// The bounds come as red, blue, green, upper before lower.
        /// </summary>
        public static int dmvtColorCutParamSetRGBThreshold(void* param, byte r_hi, byte r_lo, byte b_hi, byte b_lo, byte g_hi, byte g_lo) =>
            Handle.With<ColorCutParam>(param, p => p.Rgb = new[] { r_hi, r_lo, b_hi, b_lo, g_hi, g_lo });

        public static int dmvtColorCutParamGetRGBThreshold(void* param, ref byte r_hi, ref byte r_lo, ref byte b_hi, ref byte b_lo, ref byte g_hi, ref byte g_lo) =>
            GetBounds(Handle.Get<ColorCutParam>(param)?.Rgb, ref r_hi, ref r_lo, ref b_hi, ref b_lo, ref g_hi, ref g_lo);

        public static int dmvtColorCutParamSetHSIThreshold(void* param, byte h_hi, byte h_lo, byte s_hi, byte s_lo, byte v_hi, byte v_lo) =>
            Handle.With<ColorCutParam>(param, p => p.Hsv = new[] { h_hi, h_lo, s_hi, s_lo, v_hi, v_lo });

        public static int dmvtColorCutParamGetHSIThreshold(void* param, ref byte h_hi, ref byte h_lo, ref byte s_hi, ref byte s_lo, ref byte v_hi, ref byte v_lo) =>
            GetBounds(Handle.Get<ColorCutParam>(param)?.Hsv, ref h_hi, ref h_lo, ref s_hi, ref s_lo, ref v_hi, ref v_lo);

        private static int GetBounds(byte[] v, ref byte hi1, ref byte lo1, ref byte hi2, ref byte lo2, ref byte hi3, ref byte lo3)
        {
            if (v == null)
                return 0;
            hi1 = v[0];
            lo1 = v[1];
            hi2 = v[2];
            lo2 = v[3];
            hi3 = v[4];
            lo3 = v[5];
            return 1;
        }

        public static int dmvtColorCutParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtColorCutParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtColorCutParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtColorCutParamFree(void* param) => Handle.Free(param);

        /// <summary>
        /// Writes into output, a gray image of img's size, the Euclidean distance of each BGR pixel
        /// to the colour (ch1, ch2, ch3): R, G, B, or H, S, V when hsv is not 0 (in the scale of
        /// dmvtImgBGRToHSV); clamped to 255.
        /// </summary>
        public static int dmvtRunColorDistance(int hsv, byte ch1, byte ch2, byte ch3, void* img, void* output)
        {
            NativeImage image = NativeImage.Of(img), dist = NativeImage.Of(output);
            if (image == null || image.IsGray || !IsGrayOfSize(dist, image))
                return 0;
            NativeImage src = hsv != 0 ? ToHsv(image) : image;
            // The reference in the byte order of src's pixels: B, G, R, or H, S, V.
            byte[] reference = hsv != 0 ? new[] { ch1, ch2, ch3 } : new[] { ch3, ch2, ch1 };
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    dist[x, y] = PixelMath.Clamp(Math.Sqrt(Enumerable.Range(0, 3).Sum(c => Math.Pow(src[x, y, c] - reference[c], 2))));
            return 1;
        }

        /// <summary>
        /// Bilinear demosaicing of the gray Bayer image img into output, of img's size: gray for
        /// the types 0 to 3 (the luminance), BGR for 4 to 11 (the edge-aware types as the plain
        /// ones). Each missing channel of a pixel is the mean of that channel's pixels in its
        /// 3 x 3 neighbourhood.
        /// </summary>
        public static int dmvtRunDemosaicing(int type, void* img, void* output)
        {
            NativeImage raw = NativeImage.Of(img), dst = NativeImage.Of(output);
            if (raw == null || !raw.IsGray || dst == null || dst.Width != raw.Width || dst.Height != raw.Height ||
                type < 0 || type > 11 || dst.IsGray != (type < 4))
                return 0;
            // The channel (B 0, G 1, R 2) of each place of the 2 x 2 cell, row by row, for the
            // patterns BG, GB, RG and GR.
            int[] cell = new[] { new[] { 0, 1, 1, 2 }, new[] { 1, 0, 2, 1 }, new[] { 2, 1, 1, 0 }, new[] { 1, 2, 0, 1 } }[type % 4];
            for (int y = 0; y < raw.Height; y++)
                for (int x = 0; x < raw.Width; x++)
                {
                    double[] sum = new double[3], n = new double[3];
                    for (int ny = Math.Max(y - 1, 0); ny <= Math.Min(y + 1, raw.Height - 1); ny++)
                        for (int nx = Math.Max(x - 1, 0); nx <= Math.Min(x + 1, raw.Width - 1); nx++)
                        {
                            sum[cell[ny % 2 * 2 + nx % 2]] += raw[nx, ny];
                            n[cell[ny % 2 * 2 + nx % 2]]++;
                        }
                    double[] bgr = Enumerable.Range(0, 3).Select(c => n[c] > 0 ? sum[c] / n[c] : 0).ToArray();
                    bgr[cell[y % 2 * 2 + x % 2]] = raw[x, y];
                    if (dst.IsGray)
                        dst[x, y] = PixelMath.Luma(bgr[0], bgr[1], bgr[2]);
                    else
                        for (int c = 0; c < 3; c++)
                            dst[x, y, c] = PixelMath.Clamp(bgr[c]);
                }
            return 1;
        }

        private static bool IsGrayOfSize(NativeImage gray, NativeImage img) =>
            gray != null && gray.IsGray && gray.Width == img.Width && gray.Height == img.Height;

        /// <summary>
        /// img in HSV, as dmvtImgBGRToHSV gives it.
        /// </summary>
        internal static NativeImage ToHsv(NativeImage img)
        {
            void* bgr = Handle.New(img), hsv = dmvtImgBGRToHSV(bgr);
            try
            {
                return NativeImage.Of(hsv);
            }
            finally
            {
                Handle.Free(bgr);
                Handle.Free(hsv);
            }
        }
    }

    internal sealed class ColorToGrayParam : ParamBlock
    {
        internal en_DMVT_EXTRACT_CHANNEL_TYPE Channel = en_DMVT_EXTRACT_CHANNEL_TYPE.GRAY;

        protected override void Write(BinaryWriter writer) => writer.Write((int)Channel);

        protected override void Read(BinaryReader reader) => Channel = (en_DMVT_EXTRACT_CHANNEL_TYPE)reader.ReadInt32();
    }

    /// <summary>
    /// A BGR pixel of the region whose three channels (in RGB, or in HSV when Space is 1) all lie in
    /// their bounds becomes 255 for a white object and 0 for a black one; any other becomes the
    /// opposite.
    /// </summary>
    internal sealed class ColorCutParam : FilterParam
    {
        internal int Space;
        internal en_DMVT_FILTER_FIND_OBJECT_TYPE Object;
        // Upper then lower bound of each channel: R, B, G, and H, S, V.
        internal byte[] Rgb = { 255, 0, 255, 0, 255, 0 }, Hsv = { 255, 0, 255, 0, 255, 0 };

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Space);
            writer.Write((int)Object);
            writer.Write(Rgb);
            writer.Write(Hsv);
        }

        protected override void Read(BinaryReader reader)
        {
            Space = reader.ReadInt32();
            Object = (en_DMVT_FILTER_FIND_OBJECT_TYPE)reader.ReadInt32();
            for (int i = 0; i < 6; i++)
                Rgb[i] = reader.ReadByte();
            for (int i = 0; i < 6; i++)
                Hsv[i] = reader.ReadByte();
        }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            if (img.IsGray)
                return false;
            NativeImage src = Space == 1 ? Module1.ToHsv(img) : img;
            byte[] bounds = Space == 1 ? Hsv : Rgb;
            // Where the upper bound of each byte of a pixel (B, G, R, or H, S, V in HSV) stands.
            int[] at = Space == 1 ? new[] { 0, 2, 4 } : new[] { 2, 4, 0 };
            foreach (var (x, y) in region.Pixels())
            {
                bool inside = Enumerable.Range(0, 3).All(c => src[x, y, c] <= bounds[at[c]] && src[x, y, c] >= bounds[at[c] + 1]);
                for (int c = 0; c < 3; c++)
                    img[x, y, c] = inside == (Object == en_DMVT_FILTER_FIND_OBJECT_TYPE.WHITE) ? (byte)255 : (byte)0;
            }
            return true;
        }
    }
}
