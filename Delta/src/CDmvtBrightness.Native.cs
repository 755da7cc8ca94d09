using System;
using System.Runtime.InteropServices;

namespace Delta
{
    public partial class CDmvtBrightness
    {
        /// <summary>
        /// Creates the native param block; throws when it cannot, so that the constructors release
        /// what the base holds.
        /// </summary>
        private unsafe void Initialize()
        {
            mParam = Module1.dmvtBrightnessParamCreate();
            if (mParam == null)
                throw new OutOfMemoryException();
        }

        private unsafe byte GetRefBrightness()
        {
            return Module1.dmvtBrightnessParamGetRefValue(mParam);
        }

        private unsafe int GetParamSerializingLen()
        {
            return Module1.dmvtBrightnessParamGetSerializingLen(mParam);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamDeSerializing(int len, byte[] input)
        {
            return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtBrightnessParamDeSerializing(mParam, n, buf));
        }
    }
}
