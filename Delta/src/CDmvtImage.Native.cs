using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    /// <summary>
    /// The native image is 8-bit gray (pitch = width) or 24-bit BGR (pitch = 3 x width), unpadded.
    /// </summary>
    public partial class CDmvtImage
    {
        /// <summary>
        /// Reads the image back from the "Parameters" bytes that GetObjectData wrote.
        /// </summary>
        protected unsafe CDmvtImage(SerializationInfo info, StreamingContext context)
        {
            mImg = null;
            List<string> names = new List<string>();
            foreach (SerializationEntry entry in info)
                names.Add(entry.Name);
            int len = names.IndexOf("ParameterLen") > -1 ? info.GetInt32("ParameterLen") : 0;
            if (len > 0 && names.IndexOf("Parameters") > -1)
                ParamDeSerializing(len, info.GetValue("Parameters", typeof(byte[])) as byte[]);
        }

        private unsafe int GetWidth()
        {
            return Module1.dmvtImgGetWidth(mImg);
        }

        private unsafe int GetHeight()
        {
            return Module1.dmvtImgGetHeight(mImg);
        }

        private unsafe int GetPitch()
        {
            return Module1.dmvtImgGetPitch(mImg);
        }

        /// <summary>
        /// Replaces this image with the file at path, which System.Drawing can read; an 8-bit file
        /// with a gray palette loads as gray, any other as BGR.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Load(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            IntPtr str = Marshal.StringToHGlobalAnsi(path);
            try
            {
                return Replace(Module1.dmvtImgLoad((sbyte*)str.ToPointer()));
            }
            finally
            {
                Marshal.FreeHGlobal(str);
            }
        }

        /// <summary>
        /// Replaces this image with a copy of the native image img.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe bool CopyFrom(void* img)
        {
            return Replace(Module1.dmvtImgClone(img));
        }

        /// <summary>
        /// Replaces this image with a black w x h one of bits per pixel, 8 or 24.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GenerateImage(int w, int h, int bits)
        {
            return Replace(Module1.dmvtImgCreate(w, h, bits));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GenerateImage(int w, int h, CDmvtPixel.PIXEL_FORMAT format)
        {
            return GenerateImage(w, h, (int)format);
        }

        /// <summary>
        /// A new image of the part inside the rectangle, or null when it lies outside.
        /// </summary>
        public unsafe CDmvtImage Cutting(int x, int y, int w, int h)
        {
            return Wrap(Module1.dmvtImgCutting(mImg, x, y, w, h));
        }

        /// <summary>
        /// Replaces this image with h rows of pitch bytes from data: gray when pitch is w, BGR when
        /// it is 3 x w.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FromRawData(int w, int h, int pitch, byte[] data)
        {
            if (data == null || h <= 0 || pitch <= 0 || data.Length < (long)pitch * h)
                return false;
            fixed (byte* p = data)
            {
                return Replace(Module1.dmvtImgFromRawData(w, h, pitch, (sbyte*)p));
            }
        }

        /// <summary>
        /// A new image with H, S and V in the bytes of B, G and R; H is the hue in degrees times
        /// 255 / 360. Null for a gray image.
        /// </summary>
        public unsafe CDmvtImage BGRToHSV()
        {
            return Wrap(Module1.dmvtImgBGRToHSV(mImg));
        }

        private Bitmap GetGrayBitmapImg()
        {
            Bitmap bmp = ToBitmap(PixelFormat.Format8bppIndexed);
            if (bmp != null)
            {
                ColorPalette palette = bmp.Palette;
                for (int i = 0; i < 256; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                bmp.Palette = palette;
            }
            return bmp;
        }

        private Bitmap GetColorBitmapImg()
        {
            return ToBitmap(PixelFormat.Format24bppRgb);
        }

        /// <summary>
        /// A bitmap of format holding this image's rows, which it pads to its own stride; null for
        /// an empty image.
        /// </summary>
        private unsafe Bitmap ToBitmap(PixelFormat format)
        {
            int w = GetWidth(), h = GetHeight(), pitch = GetPitch();
            if (w <= 0 || h <= 0)
                return null;
            byte[] pixels = new byte[pitch * h];
            fixed (byte* p = pixels)
            {
                if (Module1.dmvtImgGetRawData(mImg, (sbyte*)p) != 1)
                    return null;
            }
            Bitmap bmp = new Bitmap(w, h, format);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, format);
            for (int y = 0; y < h; y++)
                Marshal.Copy(pixels, y * pitch, data.Scan0 + y * data.Stride, pitch);
            bmp.UnlockBits(data);
            return bmp;
        }

        private unsafe int GetParamSerializingLen()
        {
            return Module1.dmvtImgParamGetSerializingLen(mImg);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamDeSerializing(int len, byte[] data)
        {
            if (data == null || len <= 0 || data.Length < len)
                return false;
            fixed (byte* p = data)
            {
                return Replace(Module1.dmvtImgParamDeSerializing(len, (sbyte*)p));
            }
        }

        /// <summary>
        /// Takes img over in place of the current image; a null img leaves the image as it was.
        /// </summary>
        private unsafe bool Replace(void* img)
        {
            if (img == null)
                return false;
            SetHandle(img);
            return true;
        }

        private static unsafe CDmvtImage Wrap(void* img)
        {
            if (img == null)
                return null;
            CDmvtImage result = new CDmvtImage();
            result.SetHandle(img);
            return result;
        }
    }
}
