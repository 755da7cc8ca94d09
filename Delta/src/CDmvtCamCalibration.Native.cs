namespace Delta
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    public partial class CDmvtCamCalibration
    {
        /// <summary>
        /// Finds the checkerboard's inner corners (HorIntersectionNum x VerIntersectionNum) in img
        /// and builds the mapping table from them. False, with the features and table as they
        /// were, unless exactly that many corners are found.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Train(CDmvtImage img)
        {
            return img != null && Module1.dmvtCamCaliRunFeature(img.GetHandle(), mFeatureParam, mFeatureOutput) == 1 && this.ApplyFeature();
        }

        private unsafe void CreateParam()
        {
            this.mWarpParam = Module1.dmvtCamCaliWarpParamCreate();
            this.mTableParam = Module1.dmvtCamCaliTableParamCreate();
            this.mFeatureParam = Module1.dmvtCamCaliFeatureParamCreate();
            this.mTableOutput = Module1.dmvtCamCaliTableOutputCreate();
            this.mFeatureOutput = Module1.dmvtCamCaliFeatureOutputCreate();
        }

        /// <summary>
        /// Leaves horNum and verNum as they are when the native block cannot be read.
        /// </summary>
        private unsafe void GetFeatureParam(ref int horNum, ref int verNum)
        {
            if (Module1.dmvtCamCaliFeatureParamGet(out uint nc, out uint nr, mFeatureParam) == 1)
            {
                horNum = (int)nc;
                verNum = (int)nr;
            }
        }

        /// <summary>
        /// Rebuilds the mapping table from the found corners to the ideal grid of the calibration
        /// type: pixel-sized for CAM, BlockSize for WORLD. False while no corners are found.
        /// </summary>
        private unsafe bool ApplyFeature()
        {
            return Module1.dmvtCamCaliRunTable(mFeatureOutput, mTableParam, mTableOutput) == 1;
        }

        /// <summary>
        /// Remaps img through the table into the warp output, bilinearly.
        /// </summary>
        private unsafe bool RunWarp(CDmvtImage img)
        {
            void* warp = img == null ? null : Module1.dmvtCamCaliRunWarp(img.GetHandle(), mWarpParam, mTableOutput);
            if (warp == null)
            {
                return false;
            }
            Module1.dmvtCamCaliWarpOutputFree(mWarpOutput);
            mWarpOutput = warp;
            return true;
        }

        private unsafe CDmvtImage GetWarpImage()
        {
            CDmvtImage img = new CDmvtImage();
            if (!img.CopyFrom(mWarpOutput))
            {
                img.Dispose();
                return null;
            }
            return img;
        }

        private unsafe int GetWarpParamSerializingLen()
        {
            return Module1.dmvtCamCaliParamGetSerializingLen(mWarpParam);
        }

        private unsafe int GetTableParamSerializingLen()
        {
            return Module1.dmvtCamCaliParamGetSerializingLen(mTableParam);
        }

        private unsafe int GetFeatureParamSerializingLen()
        {
            return Module1.dmvtCamCaliParamGetSerializingLen(mFeatureParam);
        }

        private unsafe int GetTableOutputSerializingLen()
        {
            return Module1.dmvtCamCaliOutputGetSerializingLen(mTableOutput);
        }

        private unsafe int GetFeatureOutputSerializingLen()
        {
            return Module1.dmvtCamCaliOutputGetSerializingLen(mFeatureOutput);
        }

        private unsafe void DeSerializeWarpParam(SerializationInfo info, StreamingContext context)
        {
            NativeBlock.Get(info, "WarpParameterSize", "WarpParameter", (len, buf) => Module1.dmvtCamCaliParamDeSerializing(mWarpParam, len, buf));
        }

        private unsafe void DeSerializeTableParam(SerializationInfo info, StreamingContext context)
        {
            NativeBlock.Get(info, "TableParameterSize", "TableParameter", (len, buf) => Module1.dmvtCamCaliParamDeSerializing(mTableParam, len, buf));
        }

        private unsafe void DeSerializeFeatureParam(SerializationInfo info, StreamingContext context)
        {
            NativeBlock.Get(info, "FeatureParameterSize", "FeatureParameter", (len, buf) => Module1.dmvtCamCaliParamDeSerializing(mFeatureParam, len, buf));
        }

        private unsafe void DeSerializeTableOutput(SerializationInfo info, StreamingContext context)
        {
            NativeBlock.Get(info, "TableOutputSize", "TableOutput", (len, buf) => Module1.dmvtCamCaliOutputDeSerializing(mTableOutput, len, buf));
        }

        private unsafe void DeSerializeFeatureOutput(SerializationInfo info, StreamingContext context)
        {
            NativeBlock.Get(info, "FeatureOutputSize", "FeatureOutput", (len, buf) => Module1.dmvtCamCaliOutputDeSerializing(mFeatureOutput, len, buf));
        }
    }

}
