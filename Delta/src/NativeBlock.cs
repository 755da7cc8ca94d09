using System.Runtime.Serialization;

namespace Delta
{
    /// <summary>
    /// A native block (param, output, model) carried in a SerializationInfo: its byte length under
    /// one key and, when that is above 0, its bytes under another.
    /// </summary>
    internal static unsafe class NativeBlock
    {
        internal delegate int Writer(sbyte* buf);

        internal delegate void Reader(int len, sbyte* buf);

        internal static void Add(SerializationInfo info, string sizeKey, string dataKey, int len, Writer write)
        {
            if (info == null)
                return;
            info.AddValue(sizeKey, len > 0 ? len : 0);
            if (len > 0)
            {
                byte[] data = new byte[len];
                fixed (byte* p = data)
                {
                    write((sbyte*)p);
                }
                info.AddValue(dataKey, data, data.GetType());
            }
        }

        /// <summary>
        /// Hands read the bytes under dataKey when sizeKey holds a length above 0; a missing entry
        /// reads nothing.
        /// </summary>
        internal static void Get(SerializationInfo info, string sizeKey, string dataKey, Reader read)
        {
            int len = 0;
            byte[] data = null;
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == sizeKey)
                    len = (int)entry.Value;
                else if (entry.Name == dataKey)
                    data = entry.Value as byte[];
            }
            if (len > 0 && data != null && data.Length >= len)
            {
                fixed (byte* p = data)
                {
                    read(len, (sbyte*)p);
                }
            }
        }
    }
}
