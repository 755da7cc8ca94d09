/*
 * Checks Delta's colour tools byte for byte on tiny hand-made images. Bgr packs B, G, R bytes into
 * a one-row image, each tool runs on it, and DeltaImageTests.Pixels reads the result back. The
 * tests cover conversion to gray or to one channel, colour cutting in RGB and HSV, distance from a
 * reference colour and Bayer demosaicing.
 */
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaColorFilterTests
    {
        /// <summary>
        /// A one-row BGR image of the given B, G, R bytes.
        /// </summary>
        private static CDmvtImage Bgr(params byte[] bgr)
        {
            var img = new CDmvtImage();
            // Width is bgr.Length / 3 and the row stride is the whole array, so nine bytes make a
            // 3 x 1 image.
            Assert.True(img.FromRawData(bgr.Length / 3, 1, bgr.Length, bgr));
            return img;
        }

        [Fact]
        public void ColorToGrayExtractsTheLuminanceOrAChannel()
        {
            using (var toGray = new CDmvtColorToGray())
            using (CDmvtImage img = Bgr(10, 20, 30, 200, 100, 50, 0, 0, 255))
            {
                // Before the first Execute there is no output, so CloneOutput gives null.
                Assert.Null(toGray.CloneOutput());
                Assert.True(toGray.Execute(img));
                // The gray values fit 0.299 R + 0.587 G + 0.114 B. For B 10, G 20, R 30 that is
                // 8.97 + 11.74 + 1.14 = 21.85, rounded to 22.
                using (CDmvtImage gray = toGray.CloneOutput())
                    Assert.Equal(new byte[] { 22, 96, 76 }, DeltaImageTests.Pixels(gray));
                // With Channel RED each output byte is the third byte of its pixel.
                toGray.Channel = DMVT_EXTRACT_CHANNEL_TYPE.RED;
                Assert.True(toGray.Execute(img));
                using (CDmvtImage red = toGray.CloneOutput())
                    Assert.Equal(new byte[] { 30, 50, 255 }, DeltaImageTests.Pixels(red));
            }
        }

        [Fact]
        public void ColorCuttingTestsTheRgbOrHsvBounds()
        {
            // Only RedLower and GreenUpper are set. The other bounds keep 0 as lower and 255 as
            // upper, as the next assert shows.
            using (var cutting = new CDmvtColorCutting { RedLower = 100, GreenUpper = 50 })
            {
                cutting.AddSearchROI(new CDmvtRectRoi(0, 0, 2, 1));
                Assert.Equal(new byte[] { 100, 255, 0, 50, 0, 255 },
                    new[] { cutting.RedLower, cutting.RedUpper, cutting.GreenLower, cutting.GreenUpper, cutting.BlueLower, cutting.BlueUpper });
                using (CDmvtImage img = Bgr(10, 20, 200, 10, 90, 200, 10, 20, 200))
                {
                    // Execute rewrites the input image itself. The first pixel (R 200, G 20) lies
                    // within the bounds and becomes 255. The second has G 90, above 50, and
                    // becomes 0. The third lies outside the 2 pixel wide search region and keeps
                    // its bytes.
                    Assert.True(cutting.Execute(img));
                    Assert.Equal(new byte[] { 255, 255, 255, 0, 0, 0, 10, 20, 200 }, DeltaImageTests.Pixels(img));
                }
                // In HSV the first pixel has saturation 242 and the second 42.
                cutting.ColorSpace = CDMVT_COLORCUT_COLOR_SPACE.HSV;
                // With ObjectType BLACK the output is inverted. The first pixel's saturation, (200
                // - 10) / 200 * 255 = 242.25, passes SatLower 200, so the pixel becomes 0. The
                // second pixel fails and becomes 255.
                cutting.ObjectType = CDMVT_COLORCUT_OBJECT_TYPE.BLACK;
                cutting.SatLower = 200;
                using (CDmvtImage img = Bgr(10, 20, 200, 100, 100, 120, 10, 20, 200))
                {
                    Assert.True(cutting.Execute(img));
                    Assert.Equal(new byte[] { 0, 0, 0, 255, 255, 255, 10, 20, 200 }, DeltaImageTests.Pixels(img));
                }
            }
        }

        [Fact]
        public void ColorDistanceMeasuresFromTheReferenceColour()
        {
            // The distance is Euclidean over the three reference values, and the numbers fit a
            // reference of R 3, G 4, B 0. Black is sqrt(9 + 16) = 5 from it, the second pixel
            // differs only by 12 in blue, and the third lies far beyond 255 and is clipped there.
            // With the flag true the values are an HSV reference, so V 40 against V 50 gives 10.
            using (CDmvtImage img = Bgr(0, 0, 0, 12, 4, 3, 0, 255, 255))
            using (CDmvtImage dist = CDmvtColorDistance.CloneOutput(false, 3, 4, 0, img))
                Assert.Equal(new byte[] { 5, 12, 255 }, DeltaImageTests.Pixels(dist));
            // Gray 50 is H 0, S 0, V 50.
            using (CDmvtImage img = Bgr(50, 50, 50))
            using (CDmvtImage dist = CDmvtColorDistance.CloneOutput(true, 0, 0, 40, img))
                Assert.Equal(new byte[] { 10 }, DeltaImageTests.Pixels(dist));
        }

        [Fact]
        public void DemosaicingInterpolatesEachMissingChannel()
        {
            // B G B / G R G / B G B for the BG pattern.
            using (CDmvtImage raw = DeltaImageTests.Gray(3, 3, 10, 100, 30, 110, 200, 120, 50, 130, 70))
            {
                // Each missing channel is the mean of the nearest samples of that colour. The
                // centre's blue is (10 + 30 + 50 + 70) / 4 = 40, its green is (100 + 110 + 120 +
                // 130) / 4 = 115, and the top-left green is (100 + 110) / 2 = 105. Read as RG, the
                // centre's 0.299 * 40 + 0.587 * 115 + 0.114 * 200 = 102.27 gives 102.
                using (CDmvtImage bgr = CDmvtDemosaicing.CloneOutput(CDMVT_DEMOSAIC_TYPE.BG2BGR, raw))
                    Assert.Equal(new byte[] {
                        10, 105, 200, 20, 100, 200, 30, 110, 200,
                        30, 110, 200, 40, 115, 200, 50, 120, 200,
                        50, 120, 200, 60, 130, 200, 70, 125, 200 }, DeltaImageTests.Pixels(bgr));
                // As RG the centre is blue 200, green 115 and red 40.
                using (CDmvtImage gray = CDmvtDemosaicing.CloneOutput(CDMVT_DEMOSAIC_TYPE.RG2GRAY, raw))
                    Assert.Equal(102, DeltaImageTests.Pixels(gray)[4]);
            }
        }
    }
}
