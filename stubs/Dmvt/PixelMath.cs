// Stand-in for the native vision library beneath Delta: the pixel arithmetic that the point,
// colour and shading runs share (rounding to a byte, luminance, a k x k window).
using System;
using System.Collections.Generic;

namespace Delta
{
    internal static class PixelMath
    {
        /// <summary>
        /// v rounded half away from zero and clamped to 0..255.
        /// </summary>
        internal static byte Clamp(double v) => (byte)Math.Max(0, Math.Min(255, Math.Round(v, MidpointRounding.AwayFromZero)));

        internal static byte Luma(double b, double g, double r) => Clamp(0.299 * r + 0.587 * g + 0.114 * b);

        /// <summary>
        /// The k x k window of channel c about (x, y), row by row, with the border clamped.
        /// </summary>
        internal static IEnumerable<byte> Window(NativeImage img, int x, int y, int c, int k)
        {
            for (int dy = -k / 2; dy <= k / 2; dy++)
                for (int dx = -k / 2; dx <= k / 2; dx++)
                    yield return img.Clamped(x + dx, y + dy, c);
        }
    }
}
