/*
 * Wraps the native shading correction parameter block. Initialize creates mParam, the getters read
 * level, noise, flaw type, mode and mask size from it, and ParamDeSerializing refills it from
 * bytes. The class is declared unsafe, so its members use native pointers without unsafe marks of
 * their own.
 */
using System;
using System.Runtime.InteropServices;

namespace Delta
{
    public unsafe partial class CDmvtShadingCorrection
    {
        /// <summary>
        /// Creates the native param block; throws when it cannot, so that the constructors release
        /// what the base holds.
        /// </summary>
        private void Initialize()
        {
            mParam = Module1.dmvtShadeCorrectionParamCreate();
            if (mParam == null)
            {
                throw new OutOfMemoryException();
            }
        }

        private int GetLevel()
        {
            return Module1.dmvtShadeCorrectionParamGetLevel(mParam);
        }

        private byte GetNoise()
        {
            // Noise comes back as one byte, so it spans 0 to 255.
            return Module1.dmvtShadeCorrectionParamGetNoise(mParam);
        }

        private CDMVT_FLAW_COLOR GetFlawType()
        {
            // These casts check no range, so a native value with no named member still comes back
            // as that number in the enum type.
            return (CDMVT_FLAW_COLOR)Module1.dmvtShadeCorrectionParamGetFlawType(mParam);
        }

        private CDMVT_CORRECT_MODE GetMode()
        {
            return (CDMVT_CORRECT_MODE)Module1.dmvtShadeCorrectionParamGetMode(mParam);
        }

        private DMVT_SHADE_MASK_SIZE GetMaskSize()
        {
            return (DMVT_SHADE_MASK_SIZE)Module1.dmvtShadeCorrectionParamGetMaskSize(mParam);
        }

        private int GetParamSerializingLen()
        {
            return Module1.dmvtShadeCorrectionParamGetSerializingLen(mParam);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        private bool ParamDeSerializing(int len, byte[] input)
        {
            return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtShadeCorrectionParamDeSerializing(mParam, n, buf));
        }
    }
}
