/*
 * Drives each point filter on tiny gray images built by DeltaImageTests.Gray and checks every
 * output byte read back with DeltaImageTests.Pixels. Most cases go through RunOnRow, which makes
 * the first pixels of a one-row image the search region, so the trailing pixels show that pixels
 * outside the region pass unchanged. The expected arrays are worked out by hand from region
 * statistics such as the mean, as traced beside each case. The shading correction case also
 * serializes a filter with BinaryFormatter and checks that the copy keeps its settings and applies
 * them.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaPointFilterTests
    {
        /// <summary>
        /// Runs execute on a one-row gray image of pixels whose search region is the first count
        /// pixels, and gives the pixels after it.
        /// </summary>
        private static byte[] RunOnRow<T>(T filter, System.Func<T, CDmvtImage, bool> execute, int count, params byte[] pixels) where T : CDmvtAlgoBase
        {
            // One filter is reused across calls within a case, so clearing first matters:
            // otherwise the rectangle from an earlier call would remain alongside this one.
            filter.ClearSearchROI();
            // The rectangle spans columns 0 to count - 1 of the single row, so pixels from index
            // count on lie outside it.
            filter.AddSearchROI(new CDmvtRectRoi(0, 0, count, 1));
            using (CDmvtImage img = DeltaImageTests.Gray(pixels.Length, 1, pixels))
            {
                Assert.True(execute(filter, img));
                return DeltaImageTests.Pixels(img);
            }
        }

        [Fact]
        public void BrightnessShiftsTheRegionMeanToTheReference()
        {
            using (var brightness = new CDmvtBrightness { RefBrightness = 150 })
            {
                Assert.Equal(150, brightness.RefBrightness);
                // The region's mean is 90, so each pixel gains 60.
                Assert.Equal(new byte[] { 70, 80, 255, 90 }, RunOnRow(brightness, (f, i) => f.Execute(i), 3, 10, 20, 240, 90));
            }
        }

        [Fact]
        public void ContrastEnhancementStretchesAboutTheRegionMean()
        {
            // The region 10 20 30 has mean 20, and each pixel moves to 20 + 3 × (p − 20). So 10
            // gives −10, clamped to 0; 20 stays; 30 gives 50; and 90, outside the region, is
            // untouched.
            using (var contrast = new CDmvtContrastEnhancement { Alpha = 3 })
                Assert.Equal(new byte[] { 0, 20, 50, 90 }, RunOnRow(contrast, (f, i) => f.Execute(i), 3, 10, 20, 30, 90));
        }

        [Fact]
        public void IntensityAdjustmentAppliesSlopeAndOffset()
        {
            using (var adjust = new CDmvtIntensityAdjustment { Slope = 1.5f, PixelOffset = -5 })
            {
                Assert.Equal(1.5f, adjust.Slope);
                // Each region pixel becomes 1.5 × p − 5, so 10 → 10, 20 → 25, and 200 → 295,
                // clamped to 255. The 90 outside keeps its value.
                Assert.Equal(new byte[] { 10, 25, 255, 90 }, RunOnRow(adjust, (f, i) => f.Execute(i), 3, 10, 20, 200, 90));
            }
        }

        [Fact]
        public void GrayCuttingMarksTheBandOrTheRest()
        {
            using (var cutting = new CDmvtGrayCutting { GrayLower = 40, GrayUpper = 120 })
            {
                Assert.Equal(40, cutting.GrayLower);
                Assert.Equal(120, cutting.GrayUpper);
                // With WHITE, region pixels inside 40..120 (50 and 100) become 255 and the others
                // (10 and 150) become 0. The fifth pixel, 200, lies outside the region and is
                // kept.
                Assert.Equal(new byte[] { 0, 255, 255, 0, 200 }, RunOnRow(cutting, (f, i) => f.Execute(i), 4, 10, 50, 100, 150, 200));
                cutting.ObjectType = DMVT_FILTER_FIND_OBJECT_TYPE.BLACK;
                // BLACK swaps the two marks for the same band.
                Assert.Equal(new byte[] { 255, 0, 0, 255, 200 }, RunOnRow(cutting, (f, i) => f.Execute(i), 4, 10, 50, 100, 150, 200));
                // AUTO takes the band above the region's mean, 77.5.
                cutting.ThresholdType = DMVT_THRESHOLD_TYPE.AUTO;
                cutting.ObjectType = DMVT_FILTER_FIND_OBJECT_TYPE.WHITE;
                // Under AUTO the set bounds 40..120 no longer decide the band: 150 is marked even
                // though it is above GrayUpper, and 50 is not although it is inside.
                Assert.Equal(new byte[] { 0, 0, 255, 255, 200 }, RunOnRow(cutting, (f, i) => f.Execute(i), 4, 10, 50, 100, 150, 200));
            }
        }

        [Fact]
        public void GrayLevelAssignFindsAndRecoloursTheRegionsOfTheBand()
        {
            // Only pixels of 100 fall inside 50..150. AreaLower 2 and AreaUpper 3 keep regions of
            // two or three pixels, and Replace writes NewGrayValue 7 over the kept ones.
            using (var assign = new CDmvtGrayLevelAssign { GrayLower = 50, GrayUpper = 150, CheckArea = true, AreaLower = 2, AreaUpper = 3, Replace = true, NewGrayValue = 7 })
            using (CDmvtImage img = DeltaImageTests.Gray(6, 3,
                100, 100, 0, 0, 100, 100,
                0, 0, 0, 0, 100, 100,
                100, 0, 0, 100, 0, 100))
            {
                // Column 5 lies outside the region; (3, 2) joins (4, 1) diagonally; (0, 2) is too small.
                assign.AddSearchROI(new CDmvtRectRoi(0, 0, 5, 3));
                Assert.True(assign.Execute(img));
                Assert.Equal(new byte[] {
                    7, 7, 0, 0, 7, 100,
                    0, 0, 0, 0, 7, 100,
                    100, 0, 0, 7, 0, 100 }, DeltaImageTests.Pixels(img));
                // The regions come back in this order: first the top-left pair of area 2, then the
                // three pixels (4, 0), (4, 1) and (3, 2).
                var regions = assign.CloneOutput();
                Assert.Equal(2, regions.Count);
                Assert.Equal(new[] { 2, 3 }, new[] { regions[0].Area, regions[1].Area });
                // That region spans x 3..4 and y 0..2, which gives the 2 × 3 box at (3, 0).
                Assert.Equal(new System.Drawing.Rectangle(3, 0, 2, 3), regions[1].BoundaryBox);
                // The mass centre is the mean of the region's pixels: x = (4 + 4 + 3) / 3 = 11/3
                // and y = (0 + 1 + 2) / 3 = 1. The pair at x 0 and 1 has x = 0.5.
                Assert.Equal(11 / 3f, regions[1].MassCenX, 4);
                Assert.Equal(1f, regions[1].MassCenY, 4);
                Assert.Equal(0.5f, regions[0].MassCenX, 4);
            }
        }

        [Fact]
        public void RegionFillingFillsOutsideOrInside()
        {
            using (var filling = new CDmvtRegionFilling { NewGrayValue = 9 })
            {
                // By default the pixels outside the two-pixel region are set to 9, while the
                // region keeps 1 and 2.
                Assert.Equal(new byte[] { 1, 2, 9, 9 }, RunOnRow(filling, (f, i) => f.Execute(i), 2, 1, 2, 3, 4));
                filling.FillOuter = false;
                // With FillOuter false, the region itself takes 9 instead.
                Assert.Equal(new byte[] { 9, 9, 3, 4 }, RunOnRow(filling, (f, i) => f.Execute(i), 2, 1, 2, 3, 4));
            }
        }

        [Fact]
        public void RelativeThresholdCutsTheTailsOfTheProfile()
        {
            // Row 0 holds 0, 10 .. 90 and row 1 holds only 200; the search region covers row 0
            // alone.
            var pixels = new byte[20];
            for (int x = 0; x < 10; x++)
                pixels[x] = (byte)(10 * x);
            for (int x = 10; x < 20; x++)
                pixels[x] = 200;
            using (var relative = new CDmvtRelativeThreshold { ProfileLower = 10, ProfileUpper = 20, ThresholdRatio = 0.5 })
            using (CDmvtImage img = DeltaImageTests.Gray(10, 2, pixels))
            {
                relative.AddSearchROI(new CDmvtRectRoi(0, 0, 10, 1));
                Assert.True(relative.Execute(img, null, null, new CDmvtRigidTrans(), new CDmvtRigidTrans(), new CDmvtRigidTrans()));
                // Ten levels 0, 10 .. 90: more than 10 % lie at or below 10, 80 % at or below 70.
                Assert.Equal(10, relative.GrayLower);
                Assert.Equal(70, relative.GrayUpper);
                // RecommendThreshold sits ThresholdRatio of the way from GrayLower to GrayUpper:
                // 10 + 0.5 × (70 − 10) = 40.
                Assert.Equal(40, relative.RecommendThreshold);
                uint[] profile = relative.CloneProfile();
                // The profile is a histogram of the region alone: level 90 occurs once in row 0,
                // and the 200s of row 1 are not counted.
                Assert.Equal(1u, profile[90]);
                Assert.Equal(0u, profile[200]);
            }
        }

        /// <summary>
        /// On 100 100 40 100 100 | 77 the region's mean is 88; the 3 x 3 means are 100 80 80 80 92.3
        /// and the medians 100 100 100 100 100.
        /// </summary>
        [Fact]
        public void ShadingCorrectionKeepsTheDarkFlawOnAFlatBackgroundAndSerializes()
        {
            var stream = new MemoryStream();
            using (var shading = new CDmvtShadingCorrection { Level = 2, Noise = 5, FlawType = CDMVT_FLAW_COLOR.DARK, Mode = CDMVT_CORRECT_MODE.MEDIAN, MaskSize = DMVT_SHADE_MASK_SIZE.MASK_3x3 })
            {
                // The filter is serialized while Mode is still MEDIAN, so the copy below must run
                // by medians even though the original is then switched to MEAN.
                new BinaryFormatter().Serialize(stream, shading);
                shading.Mode = CDMVT_CORRECT_MODE.MEAN;
                // Traced by the means: pixel 2 lies 40 below its mean 80; less Noise 5 that is 35,
                // times Level 2 it is 70, and 88 − 70 = 18. Pixels at or above their means take
                // the region mean 88, and the 77 outside is kept.
                Assert.Equal(new byte[] { 88, 88, 18, 88, 88, 77 }, RunOnRow(shading, (f, i) => f.Execute(i), 5, 100, 100, 40, 100, 100, 77));
            }
            stream.Position = 0;
            using (var copy = (CDmvtShadingCorrection)new BinaryFormatter().Deserialize(stream))
            {
                Assert.Equal(new object[] { 2, (byte)5, CDMVT_FLAW_COLOR.DARK, CDMVT_CORRECT_MODE.MEDIAN, DMVT_SHADE_MASK_SIZE.MASK_3x3 },
                    new object[] { copy.Level, copy.Noise, copy.FlawType, copy.Mode, copy.MaskSize });
                // Against its median of 100 the same pixel lies 60 below: (60 − 5) × 2 = 110, and
                // 88 − 110 clamps to 0.
                Assert.Equal(new byte[] { 88, 88, 0, 88, 88, 77 }, RunOnRow(copy, (f, i) => f.Execute(i), 5, 100, 100, 40, 100, 100, 77));
            }
        }

        [Fact]
        public void ShadingRemovalScalesBothFlawColoursByGain()
        {
            // BOTH treats pixels above and below their means alike. Pixel 1 is 20 above 80: (20 −
            // 10) × 3 = 30, giving 118. Pixel 2 is 40 below: (40 − 10) × 3 = 90, and 88 − 90
            // clamps to 0. Pixel 4, about 7.7 above 92.3, is within Noise and stays at 88.
            using (var removal = new CDmvtShadingRemoval { Gain = 3, Noise = 10, FlawType = CDMVT_FLAW_COLOR.BOTH })
                Assert.Equal(new byte[] { 88, 118, 0, 118, 88, 77 }, RunOnRow(removal, (f, i) => f.Execute(i), 5, 100, 100, 40, 100, 100, 77));
        }

        [Fact]
        public void SubtractionDiffersFromTheRegisterImageThenOpens()
        {
            // A 3 x 3 block brighter than the register image and one darker pixel.
            var pixels = new byte[25];
            for (int i = 0; i < 25; i++)
                pixels[i] = (byte)(i % 5 < 3 && i / 5 < 3 ? 80 : i == 24 ? 20 : 50);
            using (var subtraction = new CDmvtSubtraction { OpeningCount = 1 })
            using (CDmvtImage register = DeltaImageTests.Gray(5, 5, new byte[25]))
            using (CDmvtImage img = DeltaImageTests.Gray(5, 5, pixels))
            {
                // The register image starts as zeros and is filled to 50, the background level of
                // the input.
                register.Fill(50);
                subtraction.RegisterImage = register;
                Assert.True(subtraction.Execute(img));
                using (CDmvtImage output = subtraction.CloneOutput())
                    Assert.Equal(System.Array.ConvertAll(pixels, v => v == 80 ? (byte)30 : (byte)0), DeltaImageTests.Pixels(output));
                // With no opening and the DARK method, the single pixel 30 below the register
                // appears in the output and the brighter block gives 0.
                subtraction.OpeningCount = 0;
                subtraction.Method = CDMVT_SUBTRACTION_METHOD.DARK;
                Assert.True(subtraction.Execute(img));
                using (CDmvtImage output = subtraction.CloneOutput())
                    Assert.Equal(System.Array.ConvertAll(pixels, v => v == 20 ? (byte)30 : (byte)0), DeltaImageTests.Pixels(output));
            }
        }
    }
}
