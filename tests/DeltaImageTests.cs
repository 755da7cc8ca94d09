/*
 * Round-trips CDmvtImage pixels through files, copies, colour conversion and binary serialization,
 * and reads every result back through Pixels so each check compares plain byte arrays. Gray and
 * Pixels are internal so the inverting and filter tests reuse them.
 */
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaImageTests
    {
        /// <summary>
        /// Reads pixels as w x h single bytes in row order, with the pitch equal to the width; a
        /// failed load fails the calling test here.
        /// </summary>
        internal static CDmvtImage Gray(int w, int h, params byte[] pixels)
        {
            var img = new CDmvtImage();
            Assert.True(img.FromRawData(w, h, w, pixels));
            return img;
        }

        /// <summary>
        /// The bytes of each pixel, row by row: one for gray, B, G, R for colour.
        /// </summary>
        internal static byte[] Pixels(CDmvtImage img)
        {
            var bytes = new byte[img.Pitch * img.Height];
            // Bytes per pixel come from Pitch / Width: a pitch of 9 over a width of 3 gives 3.
            int channels = img.Pitch / img.Width;
            using (Bitmap bmp = img.GetBitmapImage())
            {
                for (int y = 0; y < img.Height; y++)
                    for (int x = 0; x < img.Width; x++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        // Colour bytes are written back in B, G, R order so the result lines up
                        // with the raw buffer given to FromRawData.
                        byte[] px = channels == 1 ? new[] { c.R } : new[] { c.B, c.G, c.R };
                        px.CopyTo(bytes, y * img.Pitch + x * channels);
                    }
            }
            return bytes;
        }

        [Theory]
        [InlineData(".bmp", 1)]
        [InlineData(".png", 3)]
        public void SavedImageLoadsBackWithTheSamePixels(string ext, int channels)
        {
            // Wrapping i · 37 + 5 to a byte makes neighbouring bytes differ, so a swapped channel
            // or shifted row would show.
            byte[] raw = new byte[3 * 2 * channels];
            for (int i = 0; i < raw.Length; i++)
                raw[i] = (byte)(i * 37 + 5);
            // The extension picks the file format; finally removes the file even when an assertion
            // fails.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);
            try
            {
                using (var img = new CDmvtImage())
                {
                    Assert.True(img.FromRawData(3, 2, 3 * channels, raw));
                    Assert.True(img.Save(path));
                }
                using (var loaded = new CDmvtImage(path))
                {
                    Assert.Equal(3, loaded.Width);
                    Assert.Equal(3 * channels, loaded.Pitch);
                    Assert.Equal(raw, Pixels(loaded));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadingAMissingFileThrows()
        {
            Assert.Throws<FileNotFoundException>(() => new CDmvtImage(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bmp")));
        }

        [Fact]
        public void CloneAndCuttingCopyTheirPixels()
        {
            using (CDmvtImage img = Gray(3, 3, 1, 2, 3, 4, 5, 6, 7, 8, 9))
            using (CDmvtImage clone = img.Clone())
            using (CDmvtImage cut = img.Cutting(1, 1, 5, 5))
            {
                // Zeroing the source after copying shows that Clone and Cutting hold their own
                // pixels.
                img.Fill(0);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, Pixels(clone));
                // The 5 x 5 request from (1, 1) is expected to be clipped to the 2 x 2 corner,
                // while a region starting at column 3 of a 3-wide image yields null.
                Assert.Equal(2, cut.Width);
                Assert.Equal(new byte[] { 5, 6, 8, 9 }, Pixels(cut));
                Assert.Null(img.Cutting(3, 0, 1, 1));
            }
        }

        [Fact]
        public void BGRToHSVGivesHueSaturationAndValue()
        {
            using (var bgr = new CDmvtImage())
            {
                // Pure red, pure blue, a half-saturated green and gray.
                Assert.True(bgr.FromRawData(4, 1, 12, new byte[] { 0, 0, 255, 255, 0, 0, 100, 200, 100, 90, 90, 90 }));
                // H, S, V land in the slots Pixels reads as B, G, R: blue's 240° hue shows as 170
                // and green's 120° as 85, and the green's saturation (200 − 100) / 200 of 255 is
                // 127.5, given as 128.
                using (CDmvtImage hsv = bgr.BGRToHSV())
                    Assert.Equal(new byte[] { 0, 255, 255, 170, 255, 255, 85, 128, 200, 0, 0, 90 }, Pixels(hsv));
                using (CDmvtImage gray = Gray(1, 1, 7))
                    Assert.Null(gray.BGRToHSV());
            }
        }

        [Fact]
        public void BinaryFormatterRoundTripKeepsThePixels()
        {
            using (CDmvtImage img = Gray(2, 2, 10, 20, 30, 40))
            {
                var stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, img);
                stream.Position = 0;
                using (var copy = (CDmvtImage)new BinaryFormatter().Deserialize(stream))
                    Assert.Equal(new byte[] { 10, 20, 30, 40 }, Pixels(copy));
            }
        }
    }
}
