// Stand-in for the native vision library beneath Delta (namespace Delta). The one native API,
// called there as Module1, is this class; each area of it lives in its own Module1.<Area>.cs. Handles are GCHandles (Toolkit.cs) of the stand-in
// objects: NativeImage, NativeBox and the ParamBlock classes. Results are 1 for success, 0 for failure.
using System;
using System.Runtime.InteropServices;

namespace Delta
{
    public static unsafe partial class Module1
    {
        /// <summary>
        /// Buffers the caller frees with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr wi(uint size) => Marshal.AllocHGlobal((int)size);

        public static IntPtr AllocateBuffer(uint size) => Marshal.AllocHGlobal((int)size);
    }
}
