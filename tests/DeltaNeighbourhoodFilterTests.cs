/*
 * Runs each neighbourhood filter on a small gray image with one search rectangle and compares
 * chosen pixels with values worked out by hand. Run builds the image from a formula, executes the
 * filter in place and picks the results at given coordinates. Each filter is set up through its
 * scan direction, mask size and, for bottom hat, mask shape. A last test checks that these
 * settings raise PropertyChanged only when taken and survive binary serialization.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaNeighbourhoodFilterTests
    {
        /// <summary>
        /// Runs execute on a w x h gray image whose pixel (x, y) is f(x, y); the values after it at
        /// the (x, y) pairs of at.
        /// </summary>
        private static byte[] Run(Func<CDmvtImage, bool> execute, int w, int h, Func<int, int, int> f, params int[] at)
        {
            var pixels = new byte[w * h];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)f(i % w, i / w);
            using (CDmvtImage img = DeltaImageTests.Gray(w, h, pixels))
            {
                Assert.True(execute(img));
                byte[] after = DeltaImageTests.Pixels(img);
                // at holds x, y pairs, so pair i reads after[y · w + x]; for example at = 2, 2, 1,
                // 3 with w = 5 picks indexes 12 and 16.
                return Enumerable.Range(0, at.Length / 2).Select(i => after[at[2 * i + 1] * w + at[2 * i]]).ToArray();
            }
        }

        // In each test the last pixel checked lies outside the search region and would change if
        // the filter ran there.

        [Fact]
        public void ErosionTakesTheMinimumAlongTheRow()
        {
            using (var erosion = new CDmvtErosion { ScanDir = DMVT_EROSION_SCAN_DIR.HORIZONTAL, MaskSize = DMVT_EROSION_MASK_SIZE.MASK_3x3 })
            {
                erosion.AddSearchROI(new CDmvtRectRoi(1, 1, 3, 3));
                // (2, 2) takes min(21, 22, 23) = 21 from unchanged inputs, not the 20 that an
                // already eroded (1, 2) would give; (1, 3) reads (0, 3) outside the region and
                // gets 30.
                Assert.Equal(new byte[] { 21, 30, 24 }, Run(erosion.Execute, 5, 5, (x, y) => 10 * y + x, 2, 2, 1, 3, 4, 2));
            }
        }

        [Fact]
        public void DilationTakesTheMaximumDownTheColumnWithBordersClamped()
        {
            using (var dilation = new CDmvtDilation { ScanDir = DMVT_DILATION_SCAN_DIR.VERTICAL, MaskSize = DMVT_DILATION_MASK_SIZE.MASK_5x5 })
            {
                dilation.AddSearchROI(new CDmvtRectRoi(1, 1, 3, 3));
                // At (2, 2) column 2 spans rows 0 to 4, giving 42; at (1, 1) row −1 is clamped to
                // 0 and at (3, 3) row 5 to 4, leaving maxima of 31 and 43.
                Assert.Equal(new byte[] { 42, 31, 43, 2 }, Run(dilation.Execute, 5, 5, (x, y) => 10 * y + x, 2, 2, 1, 1, 3, 3, 2, 0));
            }
        }

        [Fact]
        public void ClosingFillsAGapButKeepsTheEdge()
        {
            using (var closing = new CDmvtClosing { ScanDir = DMVT_CLOSING_SCAN_DIR.BOTH, MaskSize = DMVT_CLOSING_MASK_SIZE.MASK_3x3 })
            {
                // Every row is 0 0 80 0 80 0 80.
                closing.AddSearchROI(new CDmvtRectRoi(1, 0, 3, 3));
                // At (3, 1) dilation makes x 2 to 4 all 80, so the erosion after it keeps 80; at
                // (1, 1) the dilated (0, 1) is still 0, so the erosion returns 0.
                Assert.Equal(new byte[] { 0, 80, 0 }, Run(closing.Execute, 7, 3, (x, y) => x >= 2 && x % 2 == 0 ? 80 : 0, 1, 1, 3, 1, 5, 1));
            }
        }

        [Fact]
        public void BottomHatFindsADarkCrossWithARectangleButNotAnEllipse()
        {
            using (var bottomHat = new CDmvtBottomHat { ScanDir = DMVT_BOTTOM_HAT_SCAN_DIR.BOTH, MaskSize = DMVT_BOTTOM_HAT_MASK_SIZE.MASK_3x3 })
            {
                // A cross of 0 about (2, 2) on 60: a 3 x 3 square closes it, the ellipse (itself a
                // cross) leaves it.
                Func<int, int, int> cross = (x, y) => (x == 2 && Math.Abs(y - 2) <= 1) || (y == 2 && Math.Abs(x - 2) <= 1) ? 0 : 60;
                bottomHat.AddSearchROI(new CDmvtRectRoi(1, 1, 3, 3));
                // With the square, dilation lifts every checked pixel to 60 and erosion keeps 60,
                // so closing minus the input is 60 on the cross and 0 at (1, 1).
                Assert.Equal(new byte[] { 60, 60, 0, 60 }, Run(bottomHat.Execute, 5, 5, cross, 2, 2, 1, 2, 1, 1, 0, 2));
                bottomHat.MaskShape = DMVT_BOTTOM_HAT_MASK_SHAPE.ELLIPSE;
                // With the cross mask the centre dilates over its four zero arms to 0, and (1, 2)
                // erodes against that 0, so the closing equals the input and the hat is 0.
                Assert.Equal(new byte[] { 0, 0, 0, 60 }, Run(bottomHat.Execute, 5, 5, cross, 2, 2, 1, 2, 1, 1, 0, 2));
            }
        }

        [Fact]
        public void MedianRemovesSaltAndPepper()
        {
            using (var median = new CDmvtMedian { ScanDir = DMVT_MEDIAN_SCAN_DIR.BOTH, MaskSize = DMVT_MEDIAN_MASK_SIZE.MASK_3x3 })
            {
                median.AddSearchROI(new CDmvtRectRoi(1, 1, 3, 3));
                // 200 at (2, 2) and (4, 4), 0 at (1, 1), 50 elsewhere; each window checked inside
                // the region holds at most one 200 and one 0 among nine values, so the median is
                // 50.
                Func<int, int, int> noisy = (x, y) => x == y && x % 2 == 0 && x > 0 ? 200 : x == 1 && y == 1 ? 0 : 50;
                Assert.Equal(new byte[] { 50, 50, 200 }, Run(median.Execute, 5, 5, noisy, 2, 2, 1, 1, 4, 4));
            }
        }

        [Fact]
        public void GaussianWeighsABinomialWindowWithBordersClamped()
        {
            using (var gaussian = new CDmvtGaussian { MaskSize = DMVT_GAUSSIAN_MASK_SIZE.MASK_3x3 })
            {
                // 160 at (0, 0): there it counts 3 x 3 times of 16, at (0, 1) 3 x 1 times.
                gaussian.AddSearchROI(new CDmvtRectRoi(0, 0, 1, 2));
                // Weights are 1 2 1 per axis over 16, and a clamped offset of −1 falls back on row
                // or column 0, adding its 1 to the centre's 2: 160 · 9 / 16 = 90 and 160 · 3 / 16
                // = 30.
                Assert.Equal(new byte[] { 90, 30, 0 }, Run(gaussian.Execute, 3, 2, (x, y) => x + y == 0 ? 160 : 0, 0, 0, 0, 1, 1, 0));
            }
        }

        [Fact]
        public void LaplacianIsTheAbsoluteValueClamped()
        {
            using (var laplacian = new CDmvtLaplacian { MaskSize = DMVT_LAPLACIAN_MASK_SIZE.MASK_5x5 })
            {
                // 40 at (3, 2): there |40 - 25 x 40| clamps to 255; (1, 2) is two away.
                laplacian.AddSearchROI(new CDmvtRectRoi(1, 1, 3, 3));
                // The expected values fit |window sum − 25 · centre|: |40 − 1000| = 960 clamps to
                // 255, and at (1, 2) the window sum of 40 minus 0 gives 40.
                Assert.Equal(new byte[] { 255, 40, 0 }, Run(laplacian.Execute, 5, 5, (x, y) => x == 3 && y == 2 ? 40 : 0, 3, 2, 1, 2, 4, 2));
            }
        }

        [Theory]
        [InlineData(DMVT_SOBEL_SCAN_DIR.HORIZONTAL, 40, 40)]
        [InlineData(DMVT_SOBEL_SCAN_DIR.VERTICAL, 120, 40)]
        [InlineData(DMVT_SOBEL_SCAN_DIR.BOTH, 126, 57)]
        public void SobelGivesTheGradientThatTheScanDirectionNames(DMVT_SOBEL_SCAN_DIR dir, int at21, int at11)
        {
            using (var sobel = new CDmvtSobel { ScanDir = dir, MaskSize = DMVT_SOBEL_MASK_SIZE.MASK_3x3 })
            {
                // 40 where x >= 2 and y >= 2.
                sobel.AddSearchROI(new CDmvtRectRoi(1, 1, 2, 2));
                // At (2, 1) the x-gradient of 40 comes from column 3 and the y-gradient of 120
                // from row 2, weighted 1, 2, 1; BOTH expects the rounded magnitude, √(40² + 120²)
                // ≈ 126.5 giving 126, and at (1, 1) √(40² + 40²) ≈ 56.6 giving 57.
                Assert.Equal(new byte[] { (byte)at21, (byte)at11, 0 }, Run(sobel.Execute, 4, 4, (x, y) => x >= 2 && y >= 2 ? 40 : 0, 2, 1, 1, 1, 3, 1));
            }
        }

        [Fact]
        public void ScanDirAndMaskSizeSurviveARoundTripAndARejectedValueIsNotTaken()
        {
            var stream = new MemoryStream();
            using (var median = new CDmvtMedian())
            {
                int changes = 0;
                median.PropertyChanged += (s, e) => changes++;
                median.ScanDir = DMVT_MEDIAN_SCAN_DIR.VERTICAL;
                median.MaskSize = DMVT_MEDIAN_MASK_SIZE.MASK_5x5;
                // A mask size cast from 4 is expected to be refused: the count stays at the two
                // changes above, and MaskSize keeps MASK_5x5 through the round trip.
                median.MaskSize = (DMVT_MEDIAN_MASK_SIZE)4;
                Assert.Equal(2, changes);
                new BinaryFormatter().Serialize(stream, median);
            }
            stream.Position = 0;
            using (var copy = (CDmvtMedian)new BinaryFormatter().Deserialize(stream))
            {
                Assert.Equal(DMVT_MEDIAN_SCAN_DIR.VERTICAL, copy.ScanDir);
                Assert.Equal(DMVT_MEDIAN_MASK_SIZE.MASK_5x5, copy.MaskSize);
            }
        }
    }
}
