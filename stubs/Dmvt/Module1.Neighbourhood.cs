// Stand-in for the native vision library beneath Delta: the neighbourhood filters (erosion,
// dilation, closing, bottom-hat, median, Gaussian, Laplacian, Sobel). Each sets every byte of the
// region to a value worked out from the window about it in the image as it was before the run,
// borders clamped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtErosionParamCreate() => Handle.New(new ErosionParam());
        public static int dmvtErosionParamSetScanDir(void* param, en_DMVT_FILTER_SCAN_DIR dir) => WindowParam.SetScanDir(param, dir);
        public static int dmvtErosionParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static en_DMVT_FILTER_SCAN_DIR dmvtErosionParamGetScanDir(void* param) => WindowParam.GetScanDir(param);
        public static en_DMVT_FILTER_MASK_TYPE dmvtErosionParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtErosionParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtErosionParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtErosionParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtErosionParamFree(void* param) => Handle.Free(param);

        public static void* dmvtDilationParamCreate() => Handle.New(new DilationParam());
        public static int dmvtDilationParamSetScanDir(void* param, en_DMVT_FILTER_SCAN_DIR dir) => WindowParam.SetScanDir(param, dir);
        public static int dmvtDilationParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static en_DMVT_FILTER_SCAN_DIR dmvtDilationParamGetScanDir(void* param) => WindowParam.GetScanDir(param);
        public static en_DMVT_FILTER_MASK_TYPE dmvtDilationParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtDilationParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtDilationParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtDilationParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtDilationParamFree(void* param) => Handle.Free(param);

        public static void* dmvtClosingParamCreate() => Handle.New(new ClosingParam());
        public static int dmvtClosingParamSetScanDir(void* param, en_DMVT_FILTER_SCAN_DIR dir) => WindowParam.SetScanDir(param, dir);
        public static int dmvtClosingParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static en_DMVT_FILTER_SCAN_DIR dmvtClosingParamGetScanDir(void* param) => WindowParam.GetScanDir(param);
        public static en_DMVT_FILTER_MASK_TYPE dmvtClosingParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtClosingParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtClosingParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtClosingParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtClosingParamFree(void* param) => Handle.Free(param);

        public static void* dmvtBottomHatParamCreate() => Handle.New(new BottomHatParam());
        public static int dmvtBottomHatParamSetScanDir(void* param, en_DMVT_FILTER_SCAN_DIR dir) => WindowParam.SetScanDir(param, dir);
        public static int dmvtBottomHatParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static int dmvtBottomHatParamSetMaskShape(void* param, en_DMVT_FILTER_MASK_SHAPE shape) =>
            Enum.IsDefined(typeof(en_DMVT_FILTER_MASK_SHAPE), shape) ? Handle.With<BottomHatParam>(param, p => p.Shape = shape) : 0;
        public static en_DMVT_FILTER_SCAN_DIR dmvtBottomHatParamGetScanDir(void* param) => WindowParam.GetScanDir(param);
        public static en_DMVT_FILTER_MASK_TYPE dmvtBottomHatParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtBottomHatParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtBottomHatParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtBottomHatParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtBottomHatParamFree(void* param) => Handle.Free(param);

        public static void* dmvtMedianParamCreate() => Handle.New(new MedianParam());
        public static int dmvtMedianParamSetScanDir(void* param, en_DMVT_FILTER_SCAN_DIR dir) => WindowParam.SetScanDir(param, dir);
        public static int dmvtMedianParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static en_DMVT_FILTER_SCAN_DIR dmvtMedianParamGetScanDir(void* param) => WindowParam.GetScanDir(param);
        public static en_DMVT_FILTER_MASK_TYPE dmvtMedianParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtMedianParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtMedianParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtMedianParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtMedianParamFree(void* param) => Handle.Free(param);

        public static void* dmvtGaussianParamCreate() => Handle.New(new GaussianParam());
        public static int dmvtGaussianParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static en_DMVT_FILTER_MASK_TYPE dmvtGaussianParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtGaussianParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtGaussianParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtGaussianParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtGaussianParamFree(void* param) => Handle.Free(param);

        public static void* dmvtLaplacianParamCreate() => Handle.New(new LaplacianParam());
        public static int dmvtLaplacianParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static en_DMVT_FILTER_MASK_TYPE dmvtLaplacianParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtLaplacianParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtLaplacianParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtLaplacianParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtLaplacianParamFree(void* param) => Handle.Free(param);

        public static void* dmvtSobelParamCreate() => Handle.New(new SobelParam());
        public static int dmvtSobelParamSetScanDir(void* param, en_DMVT_FILTER_SCAN_DIR dir) => WindowParam.SetScanDir(param, dir);
        public static int dmvtSobelParamSetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) => WindowParam.SetMaskType(param, type);
        public static en_DMVT_FILTER_SCAN_DIR dmvtSobelParamGetScanDir(void* param) => WindowParam.GetScanDir(param);
        public static en_DMVT_FILTER_MASK_TYPE dmvtSobelParamGetMaskType(void* param) => WindowParam.GetMaskType(param);
        public static int dmvtSobelParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);
        public static int dmvtSobelParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);
        public static int dmvtSobelParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);
        public static void dmvtSobelParamFree(void* param) => Handle.Free(param);
    }

    /// <summary>
    /// A filter whose result at a pixel comes from the window about it: k = MaskType pixels long,
    /// along ScanDir (k x k for BOTH). Layout: ScanDir, MaskType as ints.
    /// </summary>
    internal abstract unsafe class WindowParam : FilterParam
    {
        internal en_DMVT_FILTER_SCAN_DIR ScanDir = en_DMVT_FILTER_SCAN_DIR.BOTH;
        internal en_DMVT_FILTER_MASK_TYPE MaskType = en_DMVT_FILTER_MASK_TYPE.MASK_3x3;

        protected int K => (int)MaskType;

        internal static int SetScanDir(void* param, en_DMVT_FILTER_SCAN_DIR dir) =>
            Enum.IsDefined(typeof(en_DMVT_FILTER_SCAN_DIR), dir) ? Handle.With<WindowParam>(param, p => p.ScanDir = dir) : 0;

        internal static int SetMaskType(void* param, en_DMVT_FILTER_MASK_TYPE type) =>
            Enum.IsDefined(typeof(en_DMVT_FILTER_MASK_TYPE), type) ? Handle.With<WindowParam>(param, p => p.MaskType = type) : 0;

        internal static en_DMVT_FILTER_SCAN_DIR GetScanDir(void* param) => Handle.Get<WindowParam>(param)?.ScanDir ?? 0;

        internal static en_DMVT_FILTER_MASK_TYPE GetMaskType(void* param) => Handle.Get<WindowParam>(param)?.MaskType ?? 0;

        protected override void Write(BinaryWriter writer)
        {
            writer.Write((int)ScanDir);
            writer.Write((int)MaskType);
        }

        protected override void Read(BinaryReader reader)
        {
            ScanDir = (en_DMVT_FILTER_SCAN_DIR)reader.ReadInt32();
            MaskType = (en_DMVT_FILTER_MASK_TYPE)reader.ReadInt32();
        }

        /// <summary>
        /// The whole image filtered; Run copies the region's bytes from it.
        /// </summary>
        protected abstract NativeImage Filter(NativeImage src);

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            NativeImage result = Filter(img);
            foreach (var (x, y) in region.Pixels())
                for (int c = 0; c < img.Channels; c++)
                    img[x, y, c] = result[x, y, c];
            return true;
        }

        /// <summary>
        /// A new image whose every byte is f of the window about it in src, clamped to 0..255. The
        /// window holds src's bytes of that channel, row by row, k long along dir (k x k for BOTH),
        /// borders clamped; with disc, only the offsets within k / 2 of the centre.
        /// </summary>
        protected NativeImage Map(NativeImage src, en_DMVT_FILTER_SCAN_DIR dir, bool disc, Func<List<int>, int> f)
        {
            var dst = new NativeImage(src.Width, src.Height, src.Channels);
            int r = K / 2, rx = dir == en_DMVT_FILTER_SCAN_DIR.VERTICAL ? 0 : r, ry = dir == en_DMVT_FILTER_SCAN_DIR.HORIZONTAL ? 0 : r;
            var window = new List<int>();
            for (int y = 0; y < src.Height; y++)
                for (int x = 0; x < src.Width; x++)
                    for (int c = 0; c < src.Channels; c++)
                    {
                        window.Clear();
                        for (int dy = -ry; dy <= ry; dy++)
                            for (int dx = -rx; dx <= rx; dx++)
                                if (!disc || dx * dx + dy * dy <= r * r)
                                    window.Add(src.Clamped(x + dx, y + dy, c));
                        dst[x, y, c] = (byte)Math.Min(Math.Max(f(window), 0), 255);
                    }
            return dst;
        }

        /// <summary>
        /// The binomial coefficient n over i; 0 for i outside 0..n.
        /// </summary>
        protected static int Binomial(int n, int i) => i < 0 || i > n ? 0 : i == 0 ? 1 : Binomial(n, i - 1) * (n - i + 1) / i;
    }

    internal sealed class ErosionParam : WindowParam
    {
        protected override NativeImage Filter(NativeImage src) => Map(src, ScanDir, false, w => w.Min());
    }

    internal sealed class DilationParam : WindowParam
    {
        protected override NativeImage Filter(NativeImage src) => Map(src, ScanDir, false, w => w.Max());
    }

    internal class ClosingParam : WindowParam
    {
        /// <summary>
        /// Dilation, then erosion of the dilated image, with the window of ScanDir, MaskType and disc.
        /// </summary>
        protected NativeImage Close(NativeImage src, bool disc) =>
            Map(Map(src, ScanDir, disc, w => w.Max()), ScanDir, disc, w => w.Min());

        protected override NativeImage Filter(NativeImage src) => Close(src, false);
    }

    /// <summary>
    /// Closing minus the original; an ELLIPSE shape keeps the window's offsets within k / 2 of its
    /// centre. Layout: ScanDir, MaskType, Shape as ints.
    /// </summary>
    internal sealed class BottomHatParam : ClosingParam
    {
        internal en_DMVT_FILTER_MASK_SHAPE Shape = en_DMVT_FILTER_MASK_SHAPE.RECTANGLE;

        protected override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            writer.Write((int)Shape);
        }

        protected override void Read(BinaryReader reader)
        {
            base.Read(reader);
            Shape = (en_DMVT_FILTER_MASK_SHAPE)reader.ReadInt32();
        }

        protected override NativeImage Filter(NativeImage src)
        {
            NativeImage closed = Close(src, Shape == en_DMVT_FILTER_MASK_SHAPE.ELLIPSE);
            for (int i = 0; i < closed.Data.Length; i++)
                closed.Data[i] -= src.Data[i];
            return closed;
        }
    }

    internal sealed class MedianParam : WindowParam
    {
        protected override NativeImage Filter(NativeImage src) => Map(src, ScanDir, false, w =>
        {
            w.Sort();
            return w[w.Count / 2];
        });
    }

    /// <summary>
    /// The k x k binomial weights: row i, column j weighs (k-1 over i)(k-1 over j), and they sum to
    /// 4^(k-1). The weighted mean, rounded.
    /// </summary>
    internal sealed class GaussianParam : WindowParam
    {
        protected override NativeImage Filter(NativeImage src) => Map(src, en_DMVT_FILTER_SCAN_DIR.BOTH, false, w =>
        {
            int sum = 0, total = 1 << 2 * (K - 1);
            for (int i = 0; i < w.Count; i++)
                sum += w[i] * Binomial(K - 1, i % K) * Binomial(K - 1, i / K);
            return (sum + total / 2) / total;
        });
    }

    /// <summary>
    /// The k x k Laplacian kernel: 1 at every offset, 1 - k * k at the centre (the 8-neighbour
    /// kernel for 3 x 3). The absolute value.
    /// </summary>
    internal sealed class LaplacianParam : WindowParam
    {
        protected override NativeImage Filter(NativeImage src) =>
            Map(src, en_DMVT_FILTER_SCAN_DIR.BOTH, false, w => Math.Abs(w.Sum() - K * K * w[w.Count / 2]));
    }

    /// <summary>
    /// The k x k Sobel kernels: Gx weighs column j by (k-2 over j-1) - (k-2 over j) and row i by
    /// (k-1 over i) ([-1 0 1] by [1 2 1] for 3 x 3); Gy is its transpose. HORIZONTAL gives |Gx|,
    /// VERTICAL |Gy|, BOTH the magnitude, rounded.
    /// </summary>
    internal sealed class SobelParam : WindowParam
    {
        protected override NativeImage Filter(NativeImage src) => Map(src, en_DMVT_FILTER_SCAN_DIR.BOTH, false, w =>
        {
            int gx = 0, gy = 0;
            for (int i = 0; i < w.Count; i++)
            {
                int u = i % K, v = i / K;
                gx += w[i] * (Binomial(K - 2, u - 1) - Binomial(K - 2, u)) * Binomial(K - 1, v);
                gy += w[i] * (Binomial(K - 2, v - 1) - Binomial(K - 2, v)) * Binomial(K - 1, u);
            }
            return ScanDir == en_DMVT_FILTER_SCAN_DIR.HORIZONTAL ? Math.Abs(gx) :
                ScanDir == en_DMVT_FILTER_SCAN_DIR.VERTICAL ? Math.Abs(gy) : (int)Math.Round(Math.Sqrt(gx * gx + gy * gy));
        });
    }
}
