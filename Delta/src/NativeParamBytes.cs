using System.Runtime.InteropServices;

namespace Delta
{
    /// <summary>
    /// Hands the stored "Parameters" bytes of a native param block to the block's reader.
    /// </summary>
    internal static unsafe class NativeParamBytes
    {
        internal delegate int Reader(int len, sbyte* buf);

        /// <summary>
        /// False when input is null or shorter than len, or the reader does not report 1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool DeSerializing(int len, byte[] input, Reader read)
        {
            if ((input == null) || (len < 0) || (input.Length < len))
            {
                return false;
            }
            fixed (byte* buf = input)
            {
                return read(len, (sbyte*)buf) == 1;
            }
        }
    }
}
