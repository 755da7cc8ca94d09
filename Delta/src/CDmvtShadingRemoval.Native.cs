using System.Runtime.InteropServices;

namespace Delta
{
    public partial class CDmvtShadingRemoval
    {
        /// <summary>
        /// Runs the shading correction of CDmvtShadingCorrection with these settings, Gain as its
        /// level, through a native param block that lives for this call only.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage img)
        {
            void* param = Module1.dmvtShadeCorrectionParamCreate();
            try
            {
                return Module1.dmvtShadeCorrectionParamSetLevel(param, this.mGain) == 1 &&
                    Module1.dmvtShadeCorrectionParamSetNoise(param, this.mNoise) == 1 &&
                    Module1.dmvtShadeCorrectionParamSetMode(param, (en_DMVT_SHADING_CORRECT_MODE)this.mMode) == 1 &&
                    Module1.dmvtShadeCorrectionParamSetFlawType(param, (en_DMVT_FLAW_COLOR)this.mFlawType) == 1 &&
                    FilterProcess(img, GetLocateSource(), param);
            }
            finally
            {
                Module1.dmvtShadeCorrectionParamFree(param);
            }
        }
    }
}
