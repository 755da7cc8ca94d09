/*
 * The native calls of CDmvtContrastEnhancement: Initialize makes the param block in mParam, which
 * GetAlpha, the length query and deserializing then read or fill.
 */
using System;

namespace Delta
{
    public partial class CDmvtContrastEnhancement
    {
        /// <summary>
        /// Creates the native param block; throws when it cannot, so that the constructors release
        /// what the base holds.
        /// </summary>
        private unsafe void Initialize()
        {
            this.mParam = Module1.dmvtContrastEnhancementParamCreate();
            // A null handle throws here, so construction cannot finish with a null mParam.
            if (null == this.mParam)
            {
                throw new OutOfMemoryException();
            }
        }

        private unsafe float GetAlpha()
        {
            return Module1.dmvtContrastEnhancementParamGetAlpha(this.mParam);
        }

        private unsafe int GetParamSerializingLen()
        {
            // This length tells GetObjectData and ParamSerializing how many bytes to move.
            return Module1.dmvtContrastEnhancementParamGetSerializingLen(this.mParam);
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private unsafe bool ParamDeSerializing(int len, byte[] input)
        {
            return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtContrastEnhancementParamDeSerializing(this.mParam, n, buf));
        }
    }
}
