// Stand-in for the native vision library beneath Delta: its images, bounding boxes and the
// region (box and mask) that a run works on. Images are 8-bit gray (pitch = width) or 24-bit BGR
// (pitch = 3 x width), unpadded, and go to and from files through System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Delta
{
    internal sealed class NativeImage
    {
        internal readonly int Width;
        internal readonly int Height;
        internal readonly int Channels;
        internal readonly byte[] Data;

        internal NativeImage(int width, int height, int channels)
        {
            Width = width;
            Height = height;
            Channels = channels;
            Data = new byte[width * height * channels];
        }

        internal int Pitch => Width * Channels;

        internal bool IsGray => Channels == 1;

        internal byte this[int x, int y, int c = 0]
        {
            get => Data[y * Pitch + x * Channels + c];
            set => Data[y * Pitch + x * Channels + c] = value;
        }

        /// <summary>
        /// The pixel at (x, y) with the coordinates clamped into the image, for windows at borders.
        /// </summary>
        internal byte Clamped(int x, int y, int c = 0) =>
            this[Math.Min(Math.Max(x, 0), Width - 1), Math.Min(Math.Max(y, 0), Height - 1), c];

        internal NativeImage Clone()
        {
            var copy = new NativeImage(Width, Height, Channels);
            Buffer.BlockCopy(Data, 0, copy.Data, 0, Data.Length);
            return copy;
        }

        internal static unsafe NativeImage Of(void* handle) => Handle.Get<NativeImage>(handle);

        /// <summary>
        /// An 8-bit image whose palette is all gray loads as gray; anything else as BGR.
        /// </summary>
        internal static NativeImage Load(string path)
        {
            using (var bmp = new Bitmap(path))
            {
                bool gray = bmp.PixelFormat == PixelFormat.Format8bppIndexed &&
                    Array.TrueForAll(bmp.Palette.Entries, e => e.R == e.G && e.G == e.B);
                var img = new NativeImage(bmp.Width, bmp.Height, gray ? 1 : 3);
                Transfer(bmp, img, ImageLockMode.ReadOnly);
                if (gray)
                {
                    Color[] palette = bmp.Palette.Entries;
                    for (int i = 0; i < img.Data.Length; i++)
                        img.Data[i] = palette[img.Data[i]].R;
                }
                return img;
            }
        }

        internal void Save(string path)
        {
            using (var bmp = new Bitmap(Width, Height, IsGray ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb))
            {
                if (IsGray)
                {
                    ColorPalette palette = bmp.Palette;
                    for (int i = 0; i < 256; i++)
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    bmp.Palette = palette;
                }
                Transfer(bmp, this, ImageLockMode.WriteOnly);
                string ext = Path.GetExtension(path).ToLowerInvariant();
                bmp.Save(path, ext == ".png" ? ImageFormat.Png : ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg : ImageFormat.Bmp);
            }
        }

        /// <summary>
        /// Copies the rows between the bitmap and img, one way or the other by mode; the bitmap's
        /// rows are padded, the image's are not.
        /// </summary>
        private static void Transfer(Bitmap bmp, NativeImage img, ImageLockMode mode)
        {
            PixelFormat format = img.IsGray ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb;
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, img.Width, img.Height), mode, format);
            try
            {
                for (int y = 0; y < img.Height; y++)
                {
                    IntPtr row = data.Scan0 + y * data.Stride;
                    if (mode == ImageLockMode.ReadOnly)
                        Marshal.Copy(row, img.Data, y * img.Pitch, img.Pitch);
                    else
                        Marshal.Copy(img.Data, y * img.Pitch, row, img.Pitch);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
    }

    internal sealed class NativeBox
    {
        internal int X, Y, W, H;
    }

    /// <summary>
    /// The pixels a run works on: those inside the bounding box (the whole image when there is
    /// none), clipped to the image, where the mask, if any, is not 0.
    /// </summary>
    internal sealed class NativeRegion
    {
        internal readonly NativeImage Mask;
        internal readonly int X0, Y0, X1, Y1;

        private NativeRegion(NativeImage mask, int x0, int y0, int x1, int y1)
        {
            Mask = mask;
            X0 = x0;
            Y0 = y0;
            X1 = x1;
            Y1 = y1;
        }

        /// <summary>
        /// Null when there is no image, or the mask is not a gray image of the image's size.
        /// </summary>
        internal static unsafe NativeRegion Of(void* img, void* mask, void* bbox)
        {
            NativeImage image = NativeImage.Of(img);
            NativeImage maskImage = NativeImage.Of(mask);
            NativeBox box = Handle.Get<NativeBox>(bbox) ?? new NativeBox { W = int.MaxValue, H = int.MaxValue };
            if (image == null || (maskImage != null &&
                (!maskImage.IsGray || maskImage.Width != image.Width || maskImage.Height != image.Height)))
                return null;
            return new NativeRegion(maskImage, Math.Max(box.X, 0), Math.Max(box.Y, 0),
                (int)Math.Min((long)box.X + box.W, image.Width), (int)Math.Min((long)box.Y + box.H, image.Height));
        }

        internal bool Contains(int x, int y) =>
            x >= X0 && x < X1 && y >= Y0 && y < Y1 && (Mask == null || Mask[x, y] != 0);

        /// <summary>
        /// The region's pixels, row by row.
        /// </summary>
        internal IEnumerable<(int X, int Y)> Pixels()
        {
            for (int y = Y0; y < Y1; y++)
                for (int x = X0; x < X1; x++)
                    if (Mask == null || Mask[x, y] != 0)
                        yield return (x, y);
        }
    }
}
