/*
 * Checks that CDmvtInverting changes exactly the pixels covered by its search regions, including a
 * region placed by a rigid transform and a set restored by binary serialization. Ramp gives every
 * position a known value and AssertInverted recomputes it, so any pixel flipped or missed fails
 * with its coordinates.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaInvertingTests
    {
        /// <summary>
        /// A w x h gray image whose pixel at (x, y) is 10 y + x.
        /// </summary>
        private static CDmvtImage Ramp(int w, int h)
        {
            var pixels = new byte[w * h];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)(10 * (i / w) + i % w);
            return DeltaImageTests.Gray(w, h, pixels);
        }

        /// <summary>
        /// Checks that exactly the pixels for which inside holds were inverted.
        /// </summary>
        private static void AssertInverted(CDmvtImage img, System.Func<int, int, bool> inside)
        {
            byte[] pixels = DeltaImageTests.Pixels(img);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    // Recomputes the ramp value instead of keeping a copy, which relies on Ramp's
                    // formula and a pitch equal to the width.
                    int v = 10 * y + x;
                    Assert.True(pixels[y * img.Width + x] == (inside(x, y) ? 255 - v : v), $"pixel ({x}, {y})");
                }
        }

        [Fact]
        public void InvertsOnlyInsideARectangle()
        {
            using (var inverting = new CDmvtInverting())
            using (CDmvtImage img = Ramp(6, 5))
            {
                // With no search region Execute is expected to return false and leave the image
                // alone; otherwise the final check would fail outside the rectangle.
                Assert.False(inverting.Execute(img));
                Assert.True(inverting.AddSearchROI(new CDmvtRectRoi(1, 2, 3, 2)));
                Assert.True(inverting.Execute(img));
                // CDmvtRectRoi(1, 2, 3, 2) covers x 1 to 3 and y 2 to 3, counting width and height
                // from the start.
                AssertInverted(img, (x, y) => x >= 1 && x <= 3 && y >= 2 && y <= 3);
            }
        }

        [Fact]
        public void InvertsARingPlacedByARigidTransform()
        {
            using (var inverting = new CDmvtInverting())
            using (CDmvtImage img = Ramp(12, 12))
            {
                // A ring about (3, 4), turned a quarter about (3, 3) and moved by (5, 2): its centre
                // lands on (7, 5).
                inverting.AddSearchROI(new CDmvtRingRoi(3, 4, 1, 2));
                // Trace: the centre's offset (0, 1) from (3, 3) turns to (−1, 0), giving (2, 3),
                // and the shift (5, 2) brings it to (7, 5).
                Assert.True(inverting.SetLocateSource(new CDmvtRigidTrans(DMVT_REF_MODE.SAME_SRC, 5, 2, 90, 3, 3, 3, 3)));
                Assert.True(inverting.Execute(img));
                AssertInverted(img, (x, y) =>
                {
                    int d2 = (x - 7) * (x - 7) + (y - 5) * (y - 5);
                    // Radii 1 and 2, squared, give a band with both edges included.
                    return d2 >= 1 && d2 <= 4;
                });
            }
        }

        [Fact]
        public void BinaryFormatterRoundTripRunsTheSame()
        {
            var stream = new MemoryStream();
            using (var inverting = new CDmvtInverting())
            {
                inverting.AddSearchROI(new CDmvtCircleRoi(2, 2, 1));
                // The DrawValue 0 rectangle removes the centre from the radius-1 circle, leaving
                // the four pixels at distance 1; the copy must reproduce that subtraction.
                inverting.AddSearchROI(new CDmvtRectRoi(2, 2, 1, 1) { DrawValue = 0 });
                new BinaryFormatter().Serialize(stream, inverting);
            }
            stream.Position = 0;
            using (var copy = (CDmvtInverting)new BinaryFormatter().Deserialize(stream))
            using (CDmvtImage img = Ramp(5, 5))
            {
                Assert.True(copy.Execute(img));
                AssertInverted(img, (x, y) => System.Math.Abs(x - 2) + System.Math.Abs(y - 2) == 1);
            }
        }
    }
}
