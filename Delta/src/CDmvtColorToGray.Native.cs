using System;

namespace Delta
{
    public partial class CDmvtColorToGray
    {
        /// <summary>
        /// Creates the native param block, the bounding box and the output image; throws when the
        /// native side cannot, so that the constructors release what the base holds.
        /// </summary>
        private unsafe void Initialize()
        {
            this.mParam = Module1.dmvtColorToGrayParamCreate();
            this.mBbox = Module1.dmvtBBoxCreate();
            this.mOutputImage = new CDmvtImage();
            if (null == this.mParam || null == this.mBbox)
            {
                throw new OutOfMemoryException();
            }
        }

        private unsafe Delta.en_DMVT_EXTRACT_CHANNEL_TYPE GetExtractChannelType()
        {
            return Module1.dmvtColorToGrayParamGetChannelType(this.mParam);
        }

        private unsafe int GetParamSerializingLen()
        {
            return Module1.dmvtColorToGrayParamGetSerializingLen(this.mParam);
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private unsafe bool ParamDeSerializing(int len, byte[] input)
        {
            return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtColorToGrayParamDeSerializing(this.mParam, n, buf));
        }

        /// <summary>
        /// Extracts the Channel of the whole of img into the gray output image that CloneOutput
        /// hands out.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Execute(Delta.CDmvtImage img)
        {
            if (null == img || 0 >= img.Width || 0 >= img.Height || null == this.mOutputImage)
            {
                return false;
            }
            if (img.Width != this.mOutputImage.Width || img.Height != this.mOutputImage.Height)
            {
                this.mOutputImage.GenerateImage(img.Width, img.Height, CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY);
            }
            return 1 == Module1.dmvtBBoxSet(this.mBbox, 0, 0, img.Width, img.Height) &&
                1 == Module1.dmvtRunColorToGray(img.GetHandle(), null, this.mBbox, this.mParam, this.mOutputImage.GetHandle());
        }
    }
}
