// Stand-in for the native vision library beneath Delta: images and bounding boxes.
using System;
using System.Runtime.InteropServices;

namespace Delta
{
    public static unsafe partial class Module1
    {
        /// <summary>
        /// A zero-filled image: bits 8 for gray, 24 for BGR.
        /// </summary>
        public static void* dmvtImgCreate(int width, int height, int bits)
        {
            if (width <= 0 || height <= 0 || (bits != 8 && bits != 24))
                return null;
            return Handle.New(new NativeImage(width, height, bits / 8));
        }

        public static void* dmvtImgLoad(sbyte* path)
        {
            try
            {
                return Handle.New(NativeImage.Load(Marshal.PtrToStringAnsi(new IntPtr(path))));
            }
            catch (Exception e) when (e is ArgumentException || e is System.IO.IOException || e is OutOfMemoryException)
            {
                return null;
            }
        }

        public static int dmvtImgSave(void* img, sbyte* path)
        {
            NativeImage image = NativeImage.Of(img);
            if (image == null || path == null)
                return 0;
            try
            {
                image.Save(Marshal.PtrToStringAnsi(new IntPtr(path)));
                return 1;
            }
            catch (Exception e) when (e is ExternalException || e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return 0;
            }
        }

        public static void dmvtImgFree(void* img) => Handle.Free(img);

        public static int dmvtImgGetWidth(void* img) => NativeImage.Of(img)?.Width ?? 0;

        public static int dmvtImgGetHeight(void* img) => NativeImage.Of(img)?.Height ?? 0;

        public static int dmvtImgGetPitch(void* img) => NativeImage.Of(img)?.Pitch ?? 0;

        public static void* dmvtImgClone(void* img)
        {
            NativeImage image = NativeImage.Of(img);
            return image == null ? null : Handle.New(image.Clone());
        }

        /// <summary>
        /// A new image of the part of img inside the rectangle; null when they do not overlap.
        /// </summary>
        public static void* dmvtImgCutting(void* img, int x, int y, int w, int h)
        {
            NativeImage image = NativeImage.Of(img);
            if (image == null)
                return null;
            int x0 = Math.Max(x, 0), y0 = Math.Max(y, 0);
            int x1 = Math.Min(x + w, image.Width), y1 = Math.Min(y + h, image.Height);
            if (x1 <= x0 || y1 <= y0)
                return null;
            var cut = new NativeImage(x1 - x0, y1 - y0, image.Channels);
            for (int row = 0; row < cut.Height; row++)
                Buffer.BlockCopy(image.Data, (y0 + row) * image.Pitch + x0 * image.Channels, cut.Data, row * cut.Pitch, cut.Pitch);
            return Handle.New(cut);
        }

        /// <summary>
        /// Copies src into dst with its top-left corner at (dst_x, dst_y), clipped to dst.
        /// </summary>
        public static int dmvtImgCopyWithRect(void* src, int dst_x, int dst_y, void* dst)
        {
            NativeImage from = NativeImage.Of(src), to = NativeImage.Of(dst);
            if (from == null || to == null || from.Channels != to.Channels)
                return 0;
            for (int y = Math.Max(0, -dst_y); y < from.Height && y + dst_y < to.Height; y++)
                for (int x = Math.Max(0, -dst_x); x < from.Width && x + dst_x < to.Width; x++)
                    for (int c = 0; c < from.Channels; c++)
                        to[x + dst_x, y + dst_y, c] = from[x, y, c];
            return 1;
        }

        public static int dmvtImgFill(void* img, byte value)
        {
            NativeImage image = NativeImage.Of(img);
            if (image == null)
                return 0;
            for (int i = 0; i < image.Data.Length; i++)
                image.Data[i] = value;
            return 1;
        }

        /// <summary>
        /// Each byte of img ANDed with the gray mask pixel at the same place.
        /// </summary>
        public static int dmvtImgAnd(void* img, void* mask)
        {
            NativeImage image = NativeImage.Of(img), m = NativeImage.Of(mask);
            if (image == null || m == null || !m.IsGray || m.Width != image.Width || m.Height != image.Height)
                return 0;
            for (int i = 0; i < image.Data.Length; i++)
                image.Data[i] &= m.Data[i / image.Channels];
            return 1;
        }

        /// <summary>
        /// A new image from rows of pitch bytes: gray when pitch is the width, BGR when it is three
        /// times the width.
        /// </summary>
        public static void* dmvtImgFromRawData(int width, int height, int pitch, sbyte* data)
        {
            if (data == null || width <= 0 || height <= 0 || (pitch != width && pitch != 3 * width))
                return null;
            var image = new NativeImage(width, height, pitch / width);
            Marshal.Copy(new IntPtr(data), image.Data, 0, image.Data.Length);
            return Handle.New(image);
        }

        /// <summary>
        /// Copies the pixels, pitch x height bytes, to buf.
        /// </summary>
        public static int dmvtImgGetRawData(void* img, sbyte* buf)
        {
            NativeImage image = NativeImage.Of(img);
            if (image == null || buf == null)
                return 0;
            Marshal.Copy(image.Data, 0, new IntPtr(buf), image.Data.Length);
            return 1;
        }

        /// <summary>
        /// A new image whose pixels hold H, S, V in the bytes of B, G, R: H is the hue in degrees
        /// times 255 / 360, S is 255 (max - min) / max and V is max.
        /// </summary>
        public static void* dmvtImgBGRToHSV(void* img)
        {
            NativeImage image = NativeImage.Of(img);
            if (image == null || image.IsGray)
                return null;
            var hsv = new NativeImage(image.Width, image.Height, 3);
            for (int i = 0; i < image.Data.Length; i += 3)
            {
                int b = image.Data[i], g = image.Data[i + 1], r = image.Data[i + 2];
                int max = Math.Max(r, Math.Max(g, b)), d = max - Math.Min(r, Math.Min(g, b));
                double hue = d == 0 ? 0 : max == r ? 60.0 * (g - b) / d : max == g ? 120 + 60.0 * (b - r) / d : 240 + 60.0 * (r - g) / d;
                hsv.Data[i] = (byte)Math.Round((hue + 360) % 360 * 255 / 360);
                hsv.Data[i + 1] = (byte)(max == 0 ? 0 : Math.Round(255.0 * d / max));
                hsv.Data[i + 2] = (byte)max;
            }
            return Handle.New(hsv);
        }

        /// <summary>
        /// An image serializes as its width, height and channel count (int32 each), then its pixels.
        /// </summary>
        public static int dmvtImgParamGetSerializingLen(void* img)
        {
            NativeImage image = NativeImage.Of(img);
            return image == null ? 0 : 12 + image.Data.Length;
        }

        public static int dmvtImgParamSerializing(void* img, sbyte* buf)
        {
            NativeImage image = NativeImage.Of(img);
            if (image == null || buf == null)
                return 0;
            int* head = (int*)buf;
            head[0] = image.Width;
            head[1] = image.Height;
            head[2] = image.Channels;
            Marshal.Copy(image.Data, 0, new IntPtr(buf + 12), image.Data.Length);
            return 1;
        }

        /// <summary>
        /// A new image from the len bytes that dmvtImgParamSerializing wrote; null when they do not
        /// hold one.
        /// </summary>
        public static void* dmvtImgParamDeSerializing(int len, sbyte* buf)
        {
            int* head = (int*)buf;
            if (buf == null || len < 12 || head[0] <= 0 || head[1] <= 0 || (head[2] != 1 && head[2] != 3) ||
                len != 12 + (long)head[0] * head[1] * head[2])
                return null;
            var image = new NativeImage(head[0], head[1], head[2]);
            Marshal.Copy(new IntPtr(buf + 12), image.Data, 0, image.Data.Length);
            return Handle.New(image);
        }

        public static void* dmvtBBoxCreate() => Handle.New(new NativeBox());

        public static int dmvtBBoxSet(void* bbox, int x, int y, int w, int h) =>
            w <= 0 || h <= 0 ? 0 : Handle.With<NativeBox>(bbox, box => { box.X = x; box.Y = y; box.W = w; box.H = h; });

        public static void dmvtBBoxFree(void* bbox) => Handle.Free(bbox);
    }
}
