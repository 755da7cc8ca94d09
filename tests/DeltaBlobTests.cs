using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaBlobTests
    {
        /// <summary>
        /// A w x h gray image of background bg with the rectangles (x, y, w, h, value) painted over it
        /// in order.
        /// </summary>
        internal static CDmvtImage Scene(int w, int h, byte bg, params (int X, int Y, int W, int H, byte V)[] rects)
        {
            var pixels = Enumerable.Repeat(bg, w * h).ToArray();
            foreach (var r in rects)
                for (int y = r.Y; y < r.Y + r.H; y++)
                    for (int x = r.X; x < r.X + r.W; x++)
                        pixels[y * w + x] = r.V;
            return DeltaImageTests.Gray(w, h, pixels);
        }

        /// <summary>
        /// Rectangles of 3 x 2 at (1, 1), 5 x 3 at (6, 1) and 2 x 2 at (2, 5), gray 200 on 20.
        /// </summary>
        private static CDmvtImage ThreeRectangles() =>
            Scene(12, 8, 20, (1, 1, 3, 2, 200), (6, 1, 5, 3, 200), (2, 5, 2, 2, 200));

        [Fact]
        public void BlobMeasuresThreeRectangles()
        {
            using (var blob = new CDmvtBlob())
            using (CDmvtImage img = ThreeRectangles())
            {
                blob.AddSearchROI(new CDmvtRectRoi(0, 0, 12, 8));
                blob.SortCriteria = DMVT_ALGO_BLOB_SORT_TYPE.AREA_DECENDING;
                blob.CalculateMinAreaRect = true;
                Assert.True(blob.Execute(img, null));
                List<CDmvtBlobElem> blobs = blob.GetElem();
                Assert.Equal(new[] { 15, 6, 4 }, blobs.Select(b => b.Area));
                // Pixels with a neighbour outside: all but the 3 x 1 inside of the 5 x 3.
                Assert.Equal(new[] { 12, 6, 4 }, blobs.Select(b => b.Perimeter));
                Assert.Equal(new[] { (6u, 1u, 5u, 3u), (1u, 1u, 3u, 2u), (2u, 5u, 2u, 2u) }, blobs.Select(b => (b.RectX, b.RectY, b.RectW, b.RectH)));
                Assert.Equal(new[] { (8f, 2f), (2f, 1.5f), (2.5f, 5.5f) }, blobs.Select(b => (b.X, b.Y)));
                CDmvtBlobElem big = blobs[0];
                Assert.False(big.InBoundary);
                // Second moments of the 5 x 3 with unit pixels: 25 / 12 along x, 9 / 12 along y. The
                // major axis is 4 sqrt(25 / 12); roundness 100 * 15 / (pi / 4 * 100 / 3).
                Assert.Equal(5.7735, big.MajorAxisLength, 3);
                Assert.Equal(0, big.MajorAxisAngle, 3);
                Assert.Equal(57.296, big.Roundness, 3);
                Assert.Equal((8f, 2f, 0f, 5f, 3f), (big.MinAreaRectCx, big.MinAreaRectCy, big.MinAreaRectAngle, big.MinAreaRectLongSide, big.MinAreaRectSmallSide));
            }
        }

        [Fact]
        public void BlobFillsHolesAndTellsObjectsAtTheBoundary()
        {
            // A 5 x 5 frame of 200 round one pixel of 20, in a border of 20.
            using (var blob = new CDmvtBlob())
            using (CDmvtImage img = Scene(7, 7, 20, (1, 1, 5, 5, 200), (3, 3, 1, 1, 20)))
            using (CDmvtImage canvas = Scene(7, 7, 0))
            {
                blob.AddSearchROI(new CDmvtRectRoi(0, 0, 7, 7));
                Assert.True(blob.Execute(img, null));
                Assert.Equal(24, blob.GetElem(0).Area);

                blob.FillHole = true;
                blob.GetBinaryImage = true;
                Assert.True(blob.Execute(img, null));
                Assert.Equal(25, blob.GetElem(0).Area);
                using (CDmvtImage binary = blob.CloneBinaryImage())
                    Assert.Equal(DeltaImageTests.Pixels(Scene(7, 7, 0, (1, 1, 5, 5, 255))), DeltaImageTests.Pixels(binary));
                Assert.True(blob.DrawRegionToImage(0, canvas, 1, 1, 9, 0));
                Assert.Equal(DeltaImageTests.Pixels(Scene(7, 7, 0, (2, 2, 5, 5, 9))), DeltaImageTests.Pixels(canvas));

                // The dark pixels: the centre, and the border, which touches the search region's edge.
                blob.FillHole = false;
                blob.ObjectType = DMVT_ALGO_BLOB_OBJECT_TYPE.BLACK;
                Assert.True(blob.Execute(img, null));
                Assert.Equal(new[] { (1, false), (24, true) }, blob.GetElem().Select(b => (b.Area, b.InBoundary)));
                blob.IgnoreBoundary = true;
                Assert.True(blob.Execute(img, null));
                Assert.Equal(new[] { 1 }, blob.GetElem().Select(b => b.Area));
            }
        }

        [Fact]
        public void BlobFilterRepaintsTheBlobsInTheAreaRange()
        {
            using (var filter = new CDmvtBlobFilter())
            using (CDmvtImage img = ThreeRectangles())
            {
                filter.AddSearchROI(new CDmvtRectRoi(0, 0, 12, 8));
                filter.GrayLower = 128;
                filter.AreaLower = 5;
                filter.AreaUpper = 10;
                filter.NewGrayValue = 90;
                Assert.True(filter.Execute(img));
                Assert.Equal(DeltaImageTests.Pixels(Scene(12, 8, 20, (1, 1, 3, 2, 90), (6, 1, 5, 3, 200), (2, 5, 2, 2, 200))), DeltaImageTests.Pixels(img));
            }
        }

        /// <summary>
        /// A blob match trained on an 8 x 4 rectangle at (2, 2) of a 12 x 8 image, with a search
        /// region over a 20 x 10 image; contour defects of 2 pixels or more.
        /// </summary>
        private static CDmvtBlobMatch TrainedBlobMatch()
        {
            var match = new CDmvtBlobMatch();
            match.AddModelROI(new CDmvtRectRoi(1, 1, 10, 6));
            match.AddSearchROI(new CDmvtRectRoi(0, 0, 20, 10));
            match.DefectThreshold = 2;
            using (CDmvtImage model = Scene(12, 8, 20, (2, 2, 8, 4, 200)))
                Assert.True(match.Train(model));
            Assert.True(match.ModelIsValid);
            return match;
        }

        /// <summary>
        /// The rectangle moved to (1, 1); a 16 x 2 bar of the same area at (2, 7); the rectangle at
        /// (11, 1) with a 2-pixel notch in the middle of its top and of its bottom row.
        /// </summary>
        private static CDmvtImage MatchScene() =>
            Scene(20, 10, 20, (1, 1, 8, 4, 200), (2, 7, 16, 2, 200), (11, 1, 8, 4, 200), (14, 1, 2, 1, 20), (14, 4, 2, 1, 20));

        [Fact]
        public void BlobMatchFindsTheMovedShapeAndItsContourDefects()
        {
            using (CDmvtBlobMatch match = TrainedBlobMatch())
            using (CDmvtImage img = MatchScene())
            {
                Assert.True(match.Execute(img, null));
                List<CDmvtBlobMatchOutput> found = match.GetElem();
                // By area: the notched one (28 of the model's 32 pixels, score 28 / 32), then the
                // moved one, laid exactly on the model, whose trained centre was (5.5, 3.5).
                Assert.Equal(new[] { (true, 0.875f, 14.5f, 2.5f, 2, 28), (true, 1f, 4.5f, 2.5f, 0, 32) },
                    found.Select(m => (m.Match, m.Score, m.X, m.Y, m.ContourDefectNumber, m.Area)));
                Assert.Equal((0f, 5.5f, 3.5f), (found[1].Angle, found[1].OriCx, found[1].OriCy));
                Assert.Equal(new[] { new CDmvtBlobMatchDefect(14.5f, 1, 2), new CDmvtBlobMatchDefect(14.5f, 4, 2) }, match.GetDefect(0));
                Assert.Null(match.GetDefect(1));

                // Centred on each other the bar and the rectangle share 8 x 2 pixels: 16 of 48.
                match.GetAllMatchResult = true;
                Assert.True(match.Execute(img, null));
                CDmvtBlobMatchOutput bar = match.GetElem(2);
                Assert.Equal((false, 2u, 7u, 16u, 2u), (bar.Match, bar.RectX, bar.RectY, bar.RectW, bar.RectH));
                Assert.Equal(1 / 3.0, bar.Score, 5);
            }
        }

        [Fact]
        public void BlobMatchRoundTripGivesTheSameResults()
        {
            var stream = new MemoryStream();
            List<CDmvtBlobMatchOutput> before;
            using (CDmvtBlobMatch match = TrainedBlobMatch())
            using (CDmvtImage img = MatchScene())
            {
                match.GetAllMatchResult = true;
                Assert.True(match.Execute(img, null));
                before = match.GetElem();
                new BinaryFormatter().Serialize(stream, match);
            }
            stream.Position = 0;
            using (var copy = (CDmvtBlobMatch)new BinaryFormatter().Deserialize(stream))
            using (CDmvtImage img = MatchScene())
            {
                Assert.True(copy.ModelIsValid);
                Assert.True(copy.Execute(img, null));
                Assert.Equal(3, before.Count);
                Assert.Equal(before, copy.GetElem());
                Assert.Equal(2, copy.GetDefect(0).Count);
            }
        }
    }
}
