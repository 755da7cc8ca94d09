// Stand-in for the native vision library beneath Delta: the shared toolkit of its functions.
// Handle turns stand-in objects into the void* handles that Delta holds; ParamBlock is the base
// of every param block (create, get/set, serialize, free); FilterParam is the base of the param
// blocks that dmvtRunFilter runs in place.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Delta
{
    internal static unsafe class Handle
    {
        internal static void* New(object target) => GCHandle.ToIntPtr(GCHandle.Alloc(target)).ToPointer();

        /// <summary>
        /// The object behind a handle, or null for a null handle or one of another type.
        /// </summary>
        internal static T Get<T>(void* handle) where T : class =>
            handle == null ? null : GCHandle.FromIntPtr(new IntPtr(handle)).Target as T;

        internal static void Free(void* handle)
        {
            if (handle != null)
                GCHandle.FromIntPtr(new IntPtr(handle)).Free();
        }

        /// <summary>
        /// Runs act on the object behind handle: 1 when there is one of type T, else 0. The one-line
        /// body of the native getters and setters.
        /// </summary>
        internal static int With<T>(void* handle, Action<T> act) where T : class
        {
            T target = Get<T>(handle);
            if (target == null)
                return 0;
            act(target);
            return 1;
        }
    }

    /// <summary>
    /// A param block. It serializes in its own byte layout: the fields Write puts out, in order,
    /// little-endian, with nothing before or after them.
    /// </summary>
    internal abstract unsafe class ParamBlock
    {
        protected abstract void Write(BinaryWriter writer);

        protected abstract void Read(BinaryReader reader);

        internal byte[] ToBytes()
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
                Write(writer);
            return stream.ToArray();
        }

        internal static int GetSerializingLen(void* handle) => Handle.Get<ParamBlock>(handle)?.ToBytes().Length ?? 0;

        /// <summary>
        /// Writes exactly GetSerializingLen bytes to buf.
        /// </summary>
        internal static int Serializing(void* handle, sbyte* buf)
        {
            ParamBlock block = Handle.Get<ParamBlock>(handle);
            if (block == null || buf == null)
                return 0;
            byte[] bytes = block.ToBytes();
            Marshal.Copy(bytes, 0, new IntPtr(buf), bytes.Length);
            return 1;
        }

        /// <summary>
        /// Reads the len bytes that Serializing wrote back into the block; 0 when they do not fit it.
        /// </summary>
        internal static int DeSerializing(void* handle, int len, sbyte* buf)
        {
            ParamBlock block = Handle.Get<ParamBlock>(handle);
            if (block == null || buf == null || len < 0)
                return 0;
            try
            {
                using (var reader = new BinaryReader(new UnmanagedMemoryStream((byte*)buf, len)))
                {
                    block.Read(reader);
                    return reader.BaseStream.Position == len ? 1 : 0;
                }
            }
            catch (EndOfStreamException)
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// The param block of an in-place filter. dmvtRunFilter hands Run the image and the region to
    /// work on; pixels outside the region must stay as they are.
    /// </summary>
    internal abstract class FilterParam : ParamBlock
    {
        internal abstract bool Run(NativeImage img, NativeRegion region);
    }
}
