using System.Runtime.InteropServices;

namespace Delta
{
    public partial class CDmvtDemosaicing
    {
        /// <summary>
        /// Makes output a gray or BGR image, as type says, of the Bayer image img demosaiced.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool CloneOutput(CDMVT_DEMOSAIC_TYPE type, CDmvtImage img, CDmvtImage output)
        {
            CDmvtPixel.PIXEL_FORMAT format = type < CDMVT_DEMOSAIC_TYPE.BG2BGR ? CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY : CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_BGR;
            if (img == null || output == null || !output.GenerateImage(img.Width, img.Height, format))
                return false;
            return Module1.dmvtRunDemosaicing((int)type, img.GetHandle(), output.GetHandle()) == 1;
        }
    }
}
