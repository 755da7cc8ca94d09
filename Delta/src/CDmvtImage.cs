/*
 * Wraps a native image handle kept in mImg and forwards copy, AND-masking, fill, save and
 * parameter serialization to native functions on Module1, turning a native return code of 1 into
 * true. The instance owns the handle: SetHandle and ReleaseImage free the previous one with
 * dmvtImgFree, and Dispose(true) releases it. Serialization does not store the handle;
 * GetObjectData writes ParameterLen and, when it is positive, a Parameters byte array copied out
 * of a native buffer. Width, Height and Pitch feed Clone, CopyFrom and the choice between gray and
 * color Bitmap conversion.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    [Serializable]
    public partial class CDmvtImage : Exception, ISerializable, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized copy carries only what GetObjectData
        /// wrote.
        /// </summary>
        [NonSerialized]
        private unsafe void* mImg;

        /// <summary>
        /// Backing delegate for PropertyChanged; it stays null while nobody is subscribed.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandlers;

        /// <summary>
        /// Hands out the raw handle without giving up ownership, so the instance still frees it on
        /// SetHandle or Dispose.
        /// </summary>
        internal unsafe void* GetHandle()
        {
            return mImg;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool CopyFrom(int dst_x, int dst_y, CDmvtImage src_img)
        {
            // Short-circuit order means the native copy runs only when src_img is non-null and
            // this image already has positive pitch and height; dst_x and dst_y place the source
            // inside this image.
            if (src_img != null && GetPitch() > 0 && GetHeight() > 0 && Module1.dmvtImgCopyWithRect(src_img.GetHandle(), dst_x, dst_y, GetHandle()) == 1)
                return true;
            return false;
        }

        internal unsafe void SetHandle(void* img)
        {
            // The old image is freed before replacement, so the instance takes ownership of img
            // from here on.
            Module1.dmvtImgFree(mImg);
            mImg = img;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            sbyte* buf = null;
            IntPtr ptr = IntPtr.Zero;
            // The native length sizes both the temporary buffer and the copy, so output must hold
            // at least len bytes or Marshal.Copy throws.
            int len = GetParamSerializingLen();
            bool result = false;
            if (output != null && len > 0)
            {
                ptr = Module1.wi((uint)len);
                if (ptr != IntPtr.Zero)
                {
                    buf = (sbyte*)((void*)ptr);
                    if (buf != null && Module1.dmvtImgParamSerializing(mImg, buf) == 1)
                    {
                        result = true;
                        IntPtr source = new IntPtr(buf);
                        Marshal.Copy(source, output, 0, len);
                    }
                }
            }
            // The temporary buffer is released on every path, including a failed native
            // serialization.
            if (ptr != IntPtr.Zero)
                Marshal.FreeHGlobal(ptr);
            return result;
        }

        /// <summary>
        /// Any failure of Load, whatever its cause, surfaces as FileNotFoundException.
        /// </summary>
        public unsafe CDmvtImage(string path)
        {
            mImg = null;
            if (!Load(path))
                throw new System.IO.FileNotFoundException();
        }

        public unsafe CDmvtImage()
        {
            mImg = null;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// With len 128, ParameterLen is 128 and Parameters is a 128-byte array; a native
        /// serializing failure throws instead of writing partial data, and a null info writes
        /// nothing.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                var len = GetParamSerializingLen();
                if (len > 0)
                {
                    info.AddValue("ParameterLen", len);
                    var output = new byte[len];
                    if (output != null)
                    {
                        if (!ParamSerializing(output))
                            throw new SerializationException("the parameters cannot be serialized");
                        // When the length is zero, only ParameterLen is written.
                        info.AddValue("Parameters", output, output.GetType());
                    }
                }
                else
                {
                    info.AddValue("ParameterLen", 0);
                }
            }
        }

        public int Width
        {
            get
            {
                return GetWidth();
            }
        }

        public int Height
        {
            get
            {
                return GetHeight();
            }
        }

        public int Pitch
        {
            get
            {
                return GetPitch();
            }
        }

        public unsafe CDmvtImage Clone()
        {
            CDmvtImage img = null;
            // Returns null unless width, height and pitch are all positive, so an empty image
            // clones to null rather than to an empty instance.
            if (GetWidth() > 0 && GetHeight() > 0 && GetPitch() > 0)
            {
                img = new CDmvtImage();
                if (img != null)
                {
                    img.CopyFrom(mImg);
                }
            }

            return img;
        }

        /// <summary>
        /// Gives the same result as BGRToHSV; no separate alpha handling happens here.
        /// </summary>
        public CDmvtImage BGRAToHSV()
        {
            return BGRToHSV();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Save(string path)
        {
            // Rejects a null or empty path before any unmanaged string is allocated.
            if (string.IsNullOrEmpty(path))
                return false;
            var pathPtr = Marshal.StringToHGlobalAnsi(path);
            var ansiPath = (sbyte*)((void*)pathPtr);
            var img = mImg;
            // Each exit after the ANSI copy is made frees it, whether the image is missing, the
            // native save fails or it succeeds.
            if (img == null)
            {
                var hglobal = new IntPtr(ansiPath);
                Marshal.FreeHGlobal(hglobal);
                return false;
            }

            if (Module1.dmvtImgSave(img, ansiPath) != 1)
            {
                var hglobal = new IntPtr(ansiPath);
                Marshal.FreeHGlobal(hglobal);
                return false;
            }

            var ansiPathPtr = new IntPtr(ansiPath);
            Marshal.FreeHGlobal(ansiPathPtr);
            return true;
        }

        public Bitmap GetBitmapImage()
        {
            // Width 640 with pitch 640 takes the gray path; pitch 1920 with the same width takes
            // the color path.
            if (GetPitch() == GetWidth())
                return GetGrayBitmapImg();
            return GetColorBitmapImg();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool And(CDmvtImage mask)
        {
            // Both this image's handle and the mask must exist; otherwise false is returned
            // without a native call.
            if (mImg != null && mask != null && Module1.dmvtImgAnd(mImg, mask.GetHandle()) == 1)
                return true;
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Fill(byte value)
        {
            return Module1.dmvtImgFill(mImg, value) == 1;
        }

        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized locks on the instance, so concurrent add and remove cannot drop each
            // other's handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                propertyChangedHandlers = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedHandlers, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                propertyChangedHandlers = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedHandlers, value);
            }
        }

        [SpecialName]
        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reading the delegate into a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            var handler = propertyChangedHandlers;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private unsafe void ReleaseImage()
        {
            var img = mImg;
            // mImg is reset to null after freeing, so a second release does nothing.
            if (img != null)
            {
                Module1.dmvtImgFree(img);
                mImg = null;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing false nothing is released here.
            if (disposing)
            {
                ReleaseImage();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
