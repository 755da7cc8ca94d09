using System;

namespace Delta
{
    public class CDmvtPixel
    {
        /// <summary>
        /// Each value is the bits per pixel that CDmvtImage.GenerateImage takes.
        /// </summary>
        [Serializable]
        public enum PIXEL_FORMAT
        {
            PIXEL_FORMAT_GRAY = 8,
            PIXEL_FORMAT_BGR = 24,
        };
    }
}
