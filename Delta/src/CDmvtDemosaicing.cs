/*
 * Wraps the flag-returning CloneOutput overload so the caller receives either a new image or null.
 */
using System.Runtime.CompilerServices;

namespace Delta
{
    public partial class CDmvtDemosaicing
    {
        public static CDmvtImage CloneOutput(CDMVT_DEMOSAIC_TYPE type, CDmvtImage img)
        {
            CDmvtImage output = new CDmvtImage();
            // On failure the freshly created image is disposed, so the caller never receives a
            // half-filled output.
            if (!CloneOutput(type, img, output))
            {
                if (output != null)
                    output.Dispose();
                output = null;
            }
            return output;
        }
    }
}
