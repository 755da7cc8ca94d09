using System.Collections.Generic;
using System.Linq;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaStatisticsTests
    {
        [Fact]
        public void PixelStatisticsOfTheMaskedPixels()
        {
            using (var stats = new CDmvtPixelStatistics())
            using (CDmvtImage img = DeltaImageTests.Gray(5, 2, 2, 4, 4, 4, 99, 5, 5, 7, 9, 99))
            {
                // The last column is left out by a second region drawn with 0.
                stats.AddSearchROI(new CDmvtRectRoi(0, 0, 5, 2));
                stats.AddSearchROI(new CDmvtRectRoi(4, 0, 1, 2) { DrawValue = 0 });
                Assert.True(stats.Execute(img, null));
                CDmvtPixelStatisticsOutput s = stats.CloneOutput().Single();
                Assert.Equal((5f, 2f, (byte)9, (byte)2), (s.Average, s.StandardDeviation, s.Maximum, s.Minimum));
            }
        }

        [Fact]
        public void IntensityRunsOnlyWhereItsRegionHasPixels()
        {
            using (var intensity = new CDmvtIntensity())
            using (CDmvtImage img = DeltaImageTests.Gray(3, 2, 1, 2, 3, 4, 5, 6))
            {
                intensity.AddSearchROI(new CDmvtRectRoi(1, 0, 2, 2));
                Assert.Null(intensity.CloneOutput());
                Assert.True(intensity.Execute(img, null));
                // Moved off the image, the region covers none of its pixels.
                Assert.False(intensity.Execute(img, new CDmvtRigidTrans(DMVT_REF_MODE.SAME_SRC, 5, 0, 0, 0, 0, 0, 0)));
                // The pixels 2, 3, 5 and 6 of the last successful run.
                CDmvtPixelStatisticsOutput s = intensity.CloneOutput();
                Assert.Equal((4f, (byte)6, (byte)2), (s.Average, s.Maximum, s.Minimum));
                Assert.Equal(System.Math.Sqrt(2.5), s.StandardDeviation, 5);
            }
        }

        [Fact]
        public void StainJoinsTheBlocksDarkerThanTheRegion()
        {
            // A 4 x 4 patch of 40 at (4, 4) on 100: the region's mean is 93.3. Of the 4 x 4 blocks
            // stepped by 2, the one on the patch (mean 40) and the four half on it (70) are 20 below.
            using (var stain = new CDmvtStain())
            using (CDmvtImage img = DeltaBlobTests.Scene(12, 12, 100, (4, 4, 4, 4, 40)))
            {
                stain.AddSearchROI(new CDmvtRectRoi(0, 0, 12, 12));
                stain.BlockWidth = 4;
                stain.BlockHeight = 4;
                stain.BlockShift = 2;
                stain.Threshold = 20;
                stain.ScanType = DMVT_ALGO_STAIN_SCAN_TYPE.DARK;
                Assert.True(stain.Execute(img, null));
                // They make a cross of 8 x 4 and 4 x 8: 48 pixels, 5 blocks of 16.
                CDmvtStainElem s = stain.GetElem().Single();
                Assert.Equal((5.5f, 5.5f, 48, 80, 5), (s.X, s.Y, s.Area, s.TotalArea, s.Target));

                stain.ScanType = DMVT_ALGO_STAIN_SCAN_TYPE.BRIGHT;
                Assert.True(stain.Execute(img, null));
                Assert.Null(stain.GetElem());
            }
        }

        [Fact]
        public void SubtleMatchFindsThePlantedDefectsAwayFromEdges()
        {
            // Model: a 4 x 4 square of 160 at (3, 2) on 100, in the region (1, 1, 8, 6).
            using (var subtle = new CDmvtSubtleMatch())
            using (CDmvtImage model = DeltaBlobTests.Scene(10, 8, 100, (3, 2, 4, 4, 160)))
            // The scene moved by (2, 1), with dark pixels at (3, 4)-(3, 5) and (6, 4) and on the
            // square's edge at (5, 3), and a bright one at (10, 3).
            using (CDmvtImage img = DeltaBlobTests.Scene(12, 10, 100, (5, 3, 4, 4, 160),
                (3, 4, 1, 2, 60), (6, 4, 1, 1, 120), (5, 3, 1, 1, 100), (10, 3, 1, 1, 200)))
            {
                subtle.AddModelROI(new CDmvtRectRoi(1, 1, 8, 6));
                subtle.AddSearchROI(new CDmvtRectRoi(1, 1, 8, 6));
                Assert.True(subtle.Train(model));
                subtle.GrayLower = 20;
                subtle.DefectType = CDMVT_SUBTLE_DIFF_DEFECT_TYPE.BLACK;
                subtle.SortType = CDMVT_SUBTLE_DIFF_SORT_CRITERIA.AREA_DECENDING;
                var moved = new CDmvtRigidTrans(DMVT_REF_MODE.SAME_SRC, 2, 1, 0, 0, 0, 0, 0);
                Assert.True(subtle.Execute(img, moved));
                Assert.Equal(new[] { new CDmvtSubtleMatchElem(3, 5, 3, 4, 1, 2, 2), new CDmvtSubtleMatchElem(6, 4, 6, 4, 1, 1, 1) }, subtle.GetElem());
                Assert.Equal(new System.Drawing.Rectangle(3, 2, 8, 6), subtle.BoundaryBox);
                Assert.Equal(3, DeltaImageTests.Pixels(subtle.CloneFeatureImage()).Count(v => v == 255));

                subtle.DefectType = CDMVT_SUBTLE_DIFF_DEFECT_TYPE.WHITE;
                Assert.True(subtle.Execute(img, moved));
                Assert.Equal(new[] { new CDmvtSubtleMatchElem(10, 3, 10, 3, 1, 1, 1) }, subtle.GetElem());
            }
        }
    }
}
