/*
 * Tests Delta's edge-based measuring tools on synthetic gray images whose edges sit at known
 * fractional positions. Shade draws each image from a function whose zero line is the edge, while
 * Bars, Spring and Cup build special shapes. RoundTrip copies a configured or trained tool through
 * BinaryFormatter, and the tests then run the copy instead of the original. The line and circle
 * fittings, the caliper, the skeleton path and the spring and paper cup inspections run on these
 * images; GeoLocator then combines finished fittings, and GeoRMS reads lists of segment values. In
 * a CDmvtRigidTrans the second and third numbers shift the tool's regions in x and y along with a
 * moved image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaEdgeToolTests
    {
        /// <summary>
        /// A w x h gray image that is 0 where f(x, y) is -0.5 or less, 200 where it is 0.5 or more and
        /// runs linearly between: an edge placed to a fraction of a pixel where f is 0.
        /// </summary>
        internal static CDmvtImage Shade(int w, int h, Func<float, float, float> f)
        {
            // Each pixel gets f at its column i % w and its row i / w. For x - 6.3 at row 0,
            // column 6 gives -0.3 and so 200 * 0.2 = 40, while column 7 gives 0.7 and is clamped
            // to 200.
            var pixels = new byte[w * h];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)Math.Round(200 * Math.Min(1, Math.Max(0, f(i % w, i / w) + 0.5)));
            return DeltaImageTests.Gray(w, h, pixels);
        }

        /// <summary>
        /// The object must be serializable by BinaryFormatter. The result is a new instance read
        /// back from the stream, not obj itself.
        /// </summary>
        internal static T RoundTrip<T>(T obj)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, obj);
            stream.Position = 0;
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>
        /// Gives the signed distance from the circle's rim, positive inside, so Shade draws a
        /// bright disc of radius r on a dark ground.
        /// </summary>
        private static float Disc(float x, float y, float cx, float cy, float r) =>
            r - (float)Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));

        /// <summary>
        /// Checks the equation type, the slope a to 2 decimals and the intercept b to 1 decimal;
        /// the angle output is not checked.
        /// </summary>
        private static void AssertLine(CDmvtLineFitting fit, CDMVT_LINE_EQUATION_TYPE type, float a, float b)
        {
            CDMVT_LINE_EQUATION_TYPE t;
            float fa, fb, angle;
            fit.GetLineFittingOutput(out t, out fa, out fb, out angle);
            Assert.Equal(type, t);
            Assert.Equal(a, fa, 2);
            Assert.Equal(b, fb, 1);
        }

        [Fact]
        public void LineFittingFitsASlantedEdgeWhereverTheMovePlacesIt()
        {
            // img has a dark-to-bright edge along x = 0.25y + 6.3, and moved has the same edge 3
            // pixels further right.
            using (var fit = new CDmvtLineFitting())
            using (CDmvtImage img = Shade(24, 20, (x, y) => x - (0.25f * y + 6.3f)))
            using (CDmvtImage moved = Shade(24, 20, (x, y) => x - (0.25f * y + 9.3f)))
            {
                // A ring is refused as a line fitting region, while a rectangle is accepted.
                Assert.False(fit.AddSearchROI(new CDmvtRingRoi(5, 5, 1, 3)));
                Assert.True(fit.AddSearchROI(new CDmvtRectRoi(2, 2, 18, 16)));
                // The default EdgeType does not find this dark-to-light edge, so Execute fails
                // until EdgeType is DARK_TO_LIGHT.
                Assert.False(fit.Execute(img, null));
                fit.EdgeType = CDMVT_EDGE_TRACE_DIR.DARK_TO_LIGHT;
                Assert.True(fit.Execute(img, null));
                // Lines 4 wide, 1 apart, across rows 2 to 17: their middles run from row 3.5 to 15.5.
                Assert.Equal(13, fit.ProfileNumber);
                Assert.Equal(13, fit.ValidNumber);
                Assert.Equal(3.5f, fit.CloneValidPoint()[0].Y, 3);
                // The first point lies on row 3.5 at x = 0.25 * 3.5 + 6.3 = 7.175. Its distance,
                // 5.175, is measured from the region's left side at x = 2.
                Assert.Equal(0.25f * 3.5f + 6.3f - 2, fit.CloneValidPointToRefPointDistance()[0], 1);
                AssertLine(fit, CDMVT_LINE_EQUATION_TYPE.X_EQUAL_AY_ADD_B, 0.25f, 6.3f);
                // Shifting x by 3 moves the region together with the edge, so the fit returns the
                // moved intercept 9.3.
                Assert.True(fit.Execute(moved, new CDmvtRigidTrans(DMVT_REF_MODE.SAME_SRC, 3, 0, 0, 0, 0, 0, 0)));
                AssertLine(fit, CDMVT_LINE_EQUATION_TYPE.X_EQUAL_AY_ADD_B, 0.25f, 9.3f);
                // From right to left the edge is light to dark.
                fit.ScanDir = CDMVT_LINE_SCAN_DIR.RIGHT_TO_LEFT;
                // The scan direction changes which polarity finds the edge but not the line that
                // is fitted.
                Assert.False(fit.Execute(img, null));
                fit.EdgeType = CDMVT_EDGE_TRACE_DIR.LIGHT_TO_DARK;
                Assert.True(fit.Execute(img, null));
                AssertLine(fit, CDMVT_LINE_EQUATION_TYPE.X_EQUAL_AY_ADD_B, 0.25f, 6.3f);
            }
        }

        [Fact]
        public void LineFittingFindsAThinLineAndAHorizontalEdge()
        {
            // A dark column one pixel wide at x = 10 on a ground of 200.
            var pixels = Enumerable.Repeat((byte)200, 20 * 12).ToArray();
            for (int y = 0; y < 12; y++)
                pixels[y * 20 + 10] = 0;
            using (var fit = new CDmvtLineFitting())
            using (CDmvtImage img = DeltaImageTests.Gray(20, 12, pixels))
            using (CDmvtImage edge = Shade(20, 12, (x, y) => y - 5.6f))
            {
                fit.AddSearchROI(new CDmvtRectRoi(2, 1, 16, 10));
                fit.SmoothLevel = 1;
                Assert.True(fit.Execute(img, null));
                // The default settings find the column's left side, halfway between x = 9 (200)
                // and x = 10 (0).
                AssertLine(fit, CDMVT_LINE_EQUATION_TYPE.X_EQUAL_AY_ADD_B, 0, 9.5f);
                fit.FindThinLine = true;
                Assert.True(fit.Execute(img, null));
                // FindThinLine fits the middle of the column instead, at x = 10.
                AssertLine(fit, CDMVT_LINE_EQUATION_TYPE.X_EQUAL_AY_ADD_B, 0, 10);
                fit.ProfileID = 2;
                // ProfileID picks one profile. Its 16 samples span the region's width from x = 2,
                // so samples 7 to 9 are x = 9, 10 and 11.
                byte[] profile = fit.CloneValidPointProfile();
                Assert.Equal(16, profile.Length);
                Assert.Equal(new byte[] { 200, 0, 200 }, profile.Skip(7).Take(3));
                fit.FindThinLine = false;
                fit.EdgeType = CDMVT_EDGE_TRACE_DIR.DARK_TO_LIGHT;
                fit.ScanDir = CDMVT_LINE_SCAN_DIR.UP_TO_DOWN;
                Assert.True(fit.Execute(edge, null));
                // Scanning down across y = 5.6 gives a line of the form y = ax + b with b = 5.6.
                AssertLine(fit, CDMVT_LINE_EQUATION_TYPE.Y_EQUAL_AX_ADD_B, 0, 5.6f);
            }
        }

        [Fact]
        public void CircleFittingFitsADiscInARingAndInAnArc()
        {
            using (var ring = new CDmvtCircleFitting())
            using (var arc = new CDmvtCircleFitting())
            using (CDmvtImage img = Shade(40, 40, (x, y) => Disc(x, y, 19.5f, 20.25f, 10)))
            using (CDmvtImage moved = Shade(40, 40, (x, y) => Disc(x, y, 22.5f, 20.25f, 10)))
            {
                // Circle fitting refuses a rectangle and accepts a ring.
                Assert.False(ring.AddSearchROI(new CDmvtRectRoi(1, 1, 5, 5)));
                Assert.True(ring.AddSearchROI(new CDmvtRingRoi(20, 20, 4, 16)));
                Assert.True(ring.Execute(img, null));
                float x, y;
                Assert.True(ring.GetCircleXY(out x, out y));
                Assert.Equal(19.5f, x, 0.1f);
                Assert.Equal(20.25f, y, 0.1f);
                Assert.Equal(10, ring.Radius, 0.1f);
                Assert.InRange(ring.Roundness, 0, 0.3f);
                // One radial line a pixel apart at radius 10, from 4 out to 16.
                Assert.Equal(62, ring.ProfileNumber);
                // All 62 lines find an edge; a circle of radius 10 is 2 * pi * 10 = 62.8 around.
                Assert.Equal(62, ring.ValidNumber);
                // The rim lies about 10 - 4 = 6 beyond the inner radius. The disc's centre is
                // about 0.56 off the ring's centre, so every distance stays between 5 and 7.
                Assert.All(ring.CloneValidPointToRefPointDistance(), d => Assert.InRange(d, 5, 7));
                Assert.True(ring.Execute(moved, new CDmvtRigidTrans(DMVT_REF_MODE.SAME_SRC, 3, 0, 0, 0, 0, 0, 0)));
                Assert.True(ring.GetCircleXY(out x, out y));
                Assert.Equal(22.5f, x, 0.1f);
                // The run-time region is the ring moved by the shift, so its centre x is 20 + 3 =
                // 23.
                Assert.Equal(23, ((CDmvtRingRoi)ring.CloneRunTimeROI()[0]).X);

                // The lower half, from the outside in: the edge is dark to light.
                arc.AddSearchROI(new CDmvtArcRoi(20, 20, 4, 16, 0, 180));
                arc.ScanDir = CDMVT_CIRCLE_SCAN_DIR.OUT_TO_CENTER;
                // The default EdgeType does not match this polarity, so this run fails.
                Assert.False(arc.Execute(img, null));
                arc.EdgeType = CDMVT_EDGE_TRACE_DIR.DARK_TO_LIGHT;
                Assert.True(arc.Execute(img, null));
                // The arc covers half the ring, about 32 of the ring's 62 lines, and the fit from
                // it still gives the full disc's centre.
                Assert.Equal(32, arc.ProfileNumber);
                Assert.True(arc.GetCircleXY(out x, out y));
                Assert.Equal(19.5f, x, 0.1f);
                Assert.Equal(20.25f, y, 0.1f);
            }
        }

        [Fact]
        public void FittingsRunTheSameAfterABinaryFormatterRoundTrip()
        {
            using (CDmvtImage img = Shade(40, 40, (x, y) => Disc(x, y, 19.5f, 20.25f, 10)))
            {
                using (var line = new CDmvtLineFitting())
                {
                    // Rows 18 to 22 cross the disc's left rim. With BlockWidth 2 the five rows
                    // hold 5 - 2 + 1 = 4 lines, just as the default width of 4 gave 16 - 4 + 1 =
                    // 13 lines in the slanted line test.
                    line.AddSearchROI(new CDmvtRectRoi(2, 18, 14, 5));
                    line.EdgeType = CDMVT_EDGE_TRACE_DIR.DARK_TO_LIGHT;
                    line.BlockWidth = 2;
                    using (CDmvtLineFitting copy = RoundTrip(line))
                    {
                        Assert.Equal(2, copy.BlockWidth);
                        Assert.True(copy.Execute(img, null));
                        Assert.Equal(4, copy.ValidNumber);
                    }
                }
                using (var circle = new CDmvtCircleFitting())
                {
                    circle.AddSearchROI(new CDmvtRingRoi(20, 20, 4, 16));
                    circle.StartAngle = 45;
                    using (CDmvtCircleFitting copy = RoundTrip(circle))
                    {
                        Assert.Equal(45, copy.StartAngle);
                        Assert.True(copy.Execute(img, null));
                        Assert.Equal(10, copy.Radius, 0.1f);
                        // StartAngle 45 places the first valid point on the 45 degree ray from the
                        // ring's centre.
                        Assert.Equal(45, Math.Atan2(copy.CloneValidPoint()[0].Y - 20, copy.CloneValidPoint()[0].X - 20) * 180 / Math.PI, 0);
                    }
                }
            }
        }
        /// <summary>
        /// A dark bar across a bright ground from row 7.5 to row 13.5 (moved down by dy), with the
        /// caliper's regions on its top edge, its bottom edge and, for the base line, its top edge.
        /// </summary>
        private static CDmvtImage Bar(float dy) => Shade(30, 24, (x, y) => Math.Max(7.5f + dy - y, y - 13.5f - dy));

        /// <summary>
        /// Each call builds a new, untrained tool. The plain rectangle added first is refused; the
        /// three rotated regions follow in the order that the Bar summary gives.
        /// </summary>
        private static CDmvtCaliperTool Caliper()
        {
            var caliper = new CDmvtCaliperTool();
            Assert.False(caliper.AddSearchROI(new CDmvtRectRoi(1, 1, 3, 3)));
            caliper.AddSearchROI(new CDmvtRotRectRoi(10, 7, 4, 4, 0));
            caliper.AddSearchROI(new CDmvtRotRectRoi(10, 14, 4, 4, 0));
            caliper.AddSearchROI(new CDmvtRotRectRoi(20, 7, 4, 4, 0));
            return caliper;
        }

        [Fact]
        public void CaliperToolMeasuresTheDistanceBetweenTwoEdges()
        {
            using (CDmvtCaliperTool caliper = Caliper())
            using (CDmvtImage img = Bar(0))
            using (CDmvtImage moved = Bar(3))
            {
                // Execute fails until Train has built a model.
                Assert.False(caliper.Execute(img, null));
                Assert.True(caliper.Train(img, DMVT_ALGO_CALIPER_TOOL_OBJECT_TYPE.BLACK, DMVT_ALGO_CALIPER_TOOL_SEARCH_DIR.INWARD));
                Assert.True(caliper.ModelIsValid);
                Assert.True(caliper.Execute(img, null));
                CDmvtCaliperToolOutput output = caliper.GetOutput();
                // Node1 and Node2 lie on the bar's top and bottom edges, 13.5 - 7.5 = 6 apart.
                Assert.Equal(6, output.Node1ToNode2Dist, 0.01f);
                Assert.Equal(new PointF(10, 7.5f), output.Node1);
                Assert.Equal(new PointF(10, 13.5f), output.Node2);
                Assert.Equal(new PointF(10, 7.5f), output.Point1);
                // The measuring line x = 10, and the base line y = 7.5 at angle 0.
                Assert.Equal(0, output.CoefficientB, 3);
                // The line is read as A x + B y + C = 0: B = 0 makes it vertical, and A * 10 + C =
                // 0 puts it at x = 10.
                Assert.Equal(0, output.CoefficientA * 10 + output.CoefficientC, 3);
                Assert.Equal(6, output.Region1ValidPoint.Length);
                CDmvtBaseLineDetectionOutput baseline = caliper.GetBaseLineOutput();
                // The point (3, 7.5) satisfies the base line's equation. The line is level at 0
                // degrees, and its perpendicular lies at 90 degrees.
                Assert.Equal(0, baseline.CoefficientA * 3 + baseline.CoefficientB * 7.5 + baseline.CoefficientC, 3);
                Assert.Equal(0, baseline.BaseLineAngle, 3);
                Assert.Equal(90, baseline.AnglePerpendicularToLine, 3);
                Assert.Equal(new PointF(22.5f, 7.5f), baseline.ValidPoint.Last());

                // Bar(3) moves the bar down by 3 and the shift moves the regions with it, so Node1
                // goes to 7.5 + 3 = 10.5 while the distance stays 6.
                Assert.True(caliper.Execute(moved, new CDmvtRigidTrans(DMVT_REF_MODE.SAME_SRC, 0, 3, 0, 0, 0, 0, 0)));
                Assert.Equal(6, caliper.GetOutput().Node1ToNode2Dist, 0.01f);
                Assert.Equal(new PointF(10, 10.5f), caliper.GetOutput().Node1);
                // The copy keeps the trained model. Run on the unmoved image with no shift, it
                // finds Node2 back at 13.5.
                using (CDmvtCaliperTool copy = RoundTrip(caliper))
                {
                    Assert.True(copy.Execute(img, null));
                    Assert.Equal(new PointF(10, 13.5f), copy.GetOutput().Node2);
                }
            }
        }

        [Fact]
        public void CaliperToolSearchesThePolarityItsObjectAndDirectionGive()
        {
            using (CDmvtCaliperTool caliper = Caliper())
            using (CDmvtImage img = Bar(0))
            {
                // Into a white object the edges would go dark to light; out of a black one they do.
                Assert.False(caliper.Train(img, DMVT_ALGO_CALIPER_TOOL_OBJECT_TYPE.WHITE, DMVT_ALGO_CALIPER_TOOL_SEARCH_DIR.INWARD));
                // A failed Train leaves no valid model.
                Assert.False(caliper.ModelIsValid);
                Assert.False(caliper.Train(img, DMVT_ALGO_CALIPER_TOOL_OBJECT_TYPE.WHITE, DMVT_ALGO_CALIPER_TOOL_SEARCH_DIR.OUTWARD));
                // Black and outward is accepted and measures the same 6.
                Assert.True(caliper.Train(img, DMVT_ALGO_CALIPER_TOOL_OBJECT_TYPE.BLACK, DMVT_ALGO_CALIPER_TOOL_SEARCH_DIR.OUTWARD));
                Assert.True(caliper.Execute(img, null));
                Assert.Equal(6, caliper.GetOutput().Node1ToNode2Dist, 0.01f);
            }
        }
        /// <summary>
        /// Row y of img with '#' for 255, '.' for 0 and '?' for anything else.
        /// </summary>
        private static string Row(CDmvtImage img, int y) =>
            new string(DeltaImageTests.Pixels(img).Skip(y * img.Width).Take(img.Width).Select(v => v == 255 ? '#' : v == 0 ? '.' : '?').ToArray());

        /// <summary>
        /// A 22 x 10 image with 3 pixel thick bars of 200, given as (first column, last column,
        /// first row), each over 3 rows; the top-left pixel is 200 too.
        /// </summary>
        private static CDmvtImage Bars(params int[][] bars)
        {
            var pixels = new byte[22 * 10];
            // The top-left pixel lies in row 0, outside the skeleton's region of rows 1 to 9. It
            // shows as '?' because 200 is neither 0 nor 255.
            pixels[0] = 200;
            foreach (int[] bar in bars)
                for (int y = bar[2]; y < bar[2] + 3; y++)
                    for (int x = bar[0]; x <= bar[1]; x++)
                        pixels[y * 22 + x] = 200;
            return DeltaImageTests.Gray(22, 10, pixels);
        }

        private static CDmvtImage Skeleton(CDmvtImage img, float distance, int link)
        {
            using (var skeleton = new CDmvtSkeletonPath())
            {
                skeleton.AddSearchROI(new CDmvtRectRoi(0, 1, 22, 9));
                skeleton.DistanceThreshold = distance;
                skeleton.LinkThreshold = link;
                // A round-tripped copy runs, so the thresholds must survive serialization. The
                // result is written into img itself, which is then returned.
                using (CDmvtSkeletonPath copy = RoundTrip(skeleton))
                    Assert.True(copy.Execute(img));
            }
            return img;
        }

        [Fact]
        public void SkeletonPathThinsJoinsAndPrunes()
        {
            // A bar with a spur below its middle: thinned to its middle row and a 2 pixel spur, which
            // goes when branches must be 3 long. The pixel outside the region stays.
            using (CDmvtImage img = Skeleton(Bars(new[] { 1, 20, 3 }, new[] { 10, 12, 6 }), 0, 0))
            {
                Assert.Equal("?.....................", Row(img, 0));
                // The bar fills rows 3 to 5 from column 1 to 20 and thins to row 4 from column 2
                // to 18. The spur below it keeps one pixel, at column 11 of row 6.
                Assert.Equal("..#################...", Row(img, 4));
                Assert.Equal("...........#..........", Row(img, 6));
            }
            using (CDmvtImage img = Skeleton(Bars(new[] { 1, 20, 3 }, new[] { 10, 12, 6 }), 3, 0))
            {
                // DistanceThreshold 3 removes the spur, so row 5 below the bar is empty.
                Assert.Equal("..#################...", Row(img, 4));
                Assert.Equal("......................", Row(img, 5));
            }
            // Two bars whose skeletons end 6 pixels apart: joined only when ends closer than 7 are.
            using (CDmvtImage img = Skeleton(Bars(new[] { 1, 8, 3 }, new[] { 11, 20, 3 }), 0, 6))
                Assert.Equal("..#####.....#######...", Row(img, 4));
            // The two skeletons end at columns 6 and 12, and LinkThreshold 7 fills the gap between
            // them.
            using (CDmvtImage img = Skeleton(Bars(new[] { 1, 8, 3 }, new[] { 11, 20, 3 }), 0, 7))
                Assert.Equal("..#################...", Row(img, 4));
        }
        /// <summary>
        /// A dark spring on white, 30 long and 12 deep, its outline 2 + |p mod 8 - 4| pixels in from
        /// the top (from the left when transposed): peaks 2 in at 4, 12, 20 and 28, valleys 6 in at
        /// 8, 16 and 24.
        /// </summary>
        private static CDmvtImage Spring(bool transposed)
        {
            var pixels = new byte[30 * 12];
            // A pixel at the outline's depth or deeper is dark. p = 4 gives a depth of 2 + |4 - 4|
            // = 2 (a peak) and p = 8 gives 2 + |0 - 4| = 6 (a valley). The transposed image swaps
            // rows and columns.
            for (int p = 0; p < 30; p++)
                for (int d = 0; d < 12; d++)
                    pixels[transposed ? p * 12 + d : d * 30 + p] = d >= 2 + Math.Abs(p % 8 - 4) ? (byte)0 : (byte)255;
            return transposed ? DeltaImageTests.Gray(12, 30, pixels) : DeltaImageTests.Gray(30, 12, pixels);
        }

        [Fact]
        public void SpringInspectionMeasuresPeaksOfTheOutline()
        {
            using (var spring = new CDmvtSpringInspection())
            using (CDmvtImage img = Spring(false))
            using (CDmvtImage transposed = Spring(true))
            {
                Assert.True(spring.Execute(img));
                // Only the peaks at 12 and 20 have valleys on both sides.
                List<CDmvtSpringHeightInfo> heights = spring.GetHeightElem();
                Assert.Equal(2, heights.Count);
                Assert.Equal(new PointF(12, 2), heights[0].Peak);
                Assert.Equal(new PointF(8, 6), heights[0].Fit1);
                Assert.Equal(new PointF(16, 6), heights[0].Fit2);
                // The height 6 - 2 = 4 runs from the peak to the line y = 6 through the valleys at
                // 8 and 16.
                Assert.Equal(4, heights[0].Height, 3);
                Assert.Equal(CDMVT_LINE_EQUATION.Y_EQUAL_AX_ADD_B, heights[0].Type);
                Assert.Equal(6, heights[0].CoefficientB, 3);
                // The counts fit thickness taken between neighbouring valleys (8 to 16, 16 to 24)
                // and width between neighbouring peaks (4 to 12, 12 to 20, 20 to 28), each pair 8
                // apart.
                Assert.Equal(new[] { 8f, 8f }, spring.GetThicknessElem().Select(t => t.Thickness));
                Assert.Equal(new[] { 8f, 8f, 8f }, spring.GetWidthElem().Select(w => w.Width));
                Assert.Equal(new PointF(28, 2), spring.GetWidthElem()[2].Peak2);

                // Without the last peak and the first valley, only the peak at 20 keeps both.
                spring.FirstPeakIgnorePos = CDMVT_SPRING_IGNORE_POS.End;
                spring.FirstPeakIgnoreNum = 1;
                spring.SecondPeakIgnoreNum = 1;
                using (CDmvtSpringInspection copy = RoundTrip(spring))
                {
                    Assert.Equal(CDMVT_SPRING_IGNORE_POS.End, copy.FirstPeakIgnorePos);
                    // SecondPeakIgnorePos was never set and still reads Start after the round
                    // trip.
                    Assert.Equal(CDMVT_SPRING_IGNORE_POS.Start, copy.SecondPeakIgnorePos);
                    Assert.True(copy.Execute(img));
                    Assert.Equal(new PointF(20, 2), copy.GetHeightElem().Single().Peak);
                    // Peaks 4, 12 and 20 and valleys 16 and 24 remain, so the two peak pairs give
                    // two widths and the one valley pair gives one thickness.
                    Assert.Equal(2, copy.GetWidthElem().Count);
                    Assert.Single(copy.GetThicknessElem());
                    // With PeakDir Vertical the transposed spring is measured along y, so the peak
                    // moves to (2, 20) and the fitted line takes the form x = ay + b.
                    copy.PeakDir = CDMVT_SPRING_PEAK_DIR.Vertical;
                    Assert.True(copy.Execute(transposed));
                    CDmvtSpringHeightInfo height = copy.GetHeightElem().Single();
                    Assert.Equal(new PointF(2, 20), height.Peak);
                    Assert.Equal(CDMVT_LINE_EQUATION.X_EQUAL_AY_ADD_B, height.Type);
                    Assert.Equal(4, height.Height, 3);
                }
            }
        }
        /// <summary>
        /// A 48 x 48 cup of gray 128 about (24, 24) with a bright seam 12 degrees wide at seam
        /// degrees, from radius 9 to 17, a dark shadow 4 degrees wide beside it, and a dark 3 x 3
        /// stain about (33, 33), 13 out at 45 degrees, when stained.
        /// </summary>
        private static CDmvtImage Cup(double seam, bool stained)
        {
            var pixels = new byte[48 * 48];
            for (int i = 0; i < pixels.Length; i++)
            {
                int x = i % 48, y = i / 48;
                double r = Math.Sqrt((x - 24) * (x - 24) + (y - 24) * (y - 24));
                // off is the pixel's angle from the seam, wrapped into -180 to 180. The + 540 is
                // needed because the % of C# keeps the sign. For example, angle -170 with the seam
                // at 90 gives -260 % 360 = -260, and then (-260 + 540) % 360 - 180 = 100.
                double off = ((Math.Atan2(y - 24, x - 24) * 180 / Math.PI - seam) % 360 + 540) % 360 - 180;
                bool stain = stained && Math.Abs(x - 33) <= 1 && Math.Abs(y - 33) <= 1;
                // Outside radius 9 to 17 the image is gray. Inside, 6 degrees either side of the
                // seam is 255, and both the stain and the shadow from 6 to 10 degrees past the
                // seam are 20.
                pixels[i] = r < 9 || r > 17 ? (byte)128 : Math.Abs(off) <= 6 ? (byte)255 : stain || (off > 6 && off <= 10) ? (byte)20 : (byte)128;
            }
            return DeltaImageTests.Gray(48, 48, pixels);
        }

        [Fact]
        public void CirclePaperCupInspectionFindsTheSeamAndTheStains()
        {
            using (var cup = new CDmvtCirclePaperCupInspection())
            using (CDmvtImage trained = Cup(90, false))
            using (CDmvtImage img = Cup(0, true))
            {
                // A circle region is refused, while a ring is accepted.
                Assert.False(cup.AddSearchROI(new CDmvtCircleRoi(24, 24, 16)));
                Assert.True(cup.AddSearchROI(new CDmvtRingRoi(24, 24, 10, 16)));
                cup.LineLevel = 200;
                cup.Threshold = 64;
                cup.StainMaskRegionRange = 3;
                cup.StainRegionWidth = 5;
                cup.MinStainArea = 4;
                // Execute fails before Train.
                Assert.False(cup.Execute(img, null));
                // The tool is trained with the seam at 90 degrees, and the copy still finds the
                // seam at 0 in the run image.
                Assert.True(cup.Train(trained));
                using (CDmvtCirclePaperCupInspection copy = RoundTrip(cup))
                {
                    Assert.True(copy.Execute(img, null));
                    CDmvtPaperCupLineDetection seam = copy.GetLineElem().Single();
                    Assert.Equal(0, seam.Angle);
                    // The seam region sits at radius 13, the middle of the 10 to 16 ring, so its x
                    // is 24 + 13 = 37.
                    Assert.Equal(new Point(37, 24), seam.LineRoiCenter);
                    // The middle of the stain band, radius 10 to 14.
                    Assert.Equal(new Point(36, 24), seam.LineMaskRoiCenter);
                    // The shadow beside the seam is masked out.
                    CDmvtCirclePaperCupDefectInfo stain = copy.GetDefectElem().Single();
                    // The stain is 3 x 3 = 9 pixels, centred on (33, 33).
                    Assert.InRange(stain.X, 32.5f, 33.5f);
                    Assert.InRange(stain.Y, 32.5f, 33.5f);
                    Assert.InRange(stain.Area, 4, 12);
                }
            }
        }
        [Fact]
        public void GeoLocatorMeasuresBetweenPointsFittedLinesAndCircles()
        {
            Assert.Equal(5, CDmvtGeoLocator.GetPointToPointDist(new PointF(0, 0), new PointF(3, 4)), 3);
            Assert.Equal(45, CDmvtGeoLocator.GetAngle(new PointF(0, 0), new PointF(2, 2)), 2);
            // Level and upright pairs agree with Atan2.
            Assert.Equal(0, CDmvtGeoLocator.GetAngle(new PointF(0, 0), new PointF(5, 0)));
            // Angles follow image rows, so going up from y 5 to y 1 is Atan2(-4, 0) = -90 degrees.
            Assert.Equal(-90, CDmvtGeoLocator.GetAngle(new PointF(1, 5), new PointF(1, 1)));
            // The bright quadrant right of x = 8.3 and below y = 5.6.
            using (var vertical = new CDmvtLineFitting())
            using (var horizontal = new CDmvtLineFitting())
            using (CDmvtImage img = Shade(24, 20, (x, y) => Math.Min(x - 8.3f, y - 5.6f)))
            {
                // The image is bright where x > 8.3 and y > 5.6. The vertical region, rows 10 to
                // 17, crosses only the x = 8.3 edge, and the horizontal one, columns 12 to 21,
                // crosses only the y = 5.6 edge.
                vertical.AddSearchROI(new CDmvtRectRoi(2, 10, 18, 8));
                vertical.EdgeType = CDMVT_EDGE_TRACE_DIR.DARK_TO_LIGHT;
                horizontal.AddSearchROI(new CDmvtRectRoi(12, 1, 10, 14));
                horizontal.EdgeType = CDMVT_EDGE_TRACE_DIR.DARK_TO_LIGHT;
                horizontal.ScanDir = CDMVT_LINE_SCAN_DIR.UP_TO_DOWN;
                // Before the fittings have run there is no line, and GetLineIntersection gives
                // null.
                Assert.Null(CDmvtGeoLocator.GetLineIntersection(vertical, horizontal));
                Assert.True(vertical.Execute(img, null));
                Assert.True(horizontal.Execute(img, null));
                Assert.Equal(new PointF(8.3f, 5.6f), CDmvtGeoLocator.GetLineIntersection(vertical, horizontal).Single());
                // Projecting (2, 3) onto x = 8.3 keeps y, and the distance of (2, 3) from y = 5.6
                // is 5.6 - 3 = 2.6.
                Assert.Equal(new PointF(8.3f, 3), CDmvtGeoLocator.GetProjectPoint(vertical, new PointF(2, 3)));
                Assert.Equal(2.6f, CDmvtGeoLocator.GetPointToLineDist(horizontal, new PointF(2, 3)), 3);
            }
            using (var left = new CDmvtCircleFitting())
            using (var right = new CDmvtCircleFitting())
            using (CDmvtImage img = Shade(42, 34, (x, y) => Math.Max(Disc(x, y, 10.5f, 12, 5), Disc(x, y, 30.5f, 22, 5))))
            {
                // Two discs of radius 5 lie at (10.5, 12) and (30.5, 22).
                left.AddSearchROI(new CDmvtRingRoi(10, 12, 2, 8));
                right.AddSearchROI(new CDmvtRingRoi(30, 22, 2, 8));
                // Fittings that have not run give -1 as the distance.
                Assert.Equal(-1, CDmvtGeoLocator.GetPointToPointDist(left, right));
                Assert.True(left.Execute(img, null));
                Assert.True(right.Execute(img, null));
                // The centres average to (20.5, 17). They lie sqrt(20 * 20 + 10 * 10) = sqrt(500)
                // apart, at Atan2(10, 20) degrees.
                PointF middle = CDmvtGeoLocator.GetAvgCenter(left, right).Single();
                Assert.Equal(20.5f, middle.X, 0.1f);
                Assert.Equal(17, middle.Y, 0.1f);
                Assert.Equal(Math.Sqrt(500), CDmvtGeoLocator.GetPointToPointDist(left, right), 0.1);
                Assert.Equal(Math.Atan2(10, 20) * 180 / Math.PI, CDmvtGeoLocator.GetAngle(left, right), 0.2);
            }
        }

        [Fact]
        public void GeoRMSListsTheValuesAndTheDefectSegments()
        {
            var data = new List<CDmvtRootMeanSquare>
            {
                new CDmvtRootMeanSquare(0.5f, 0, 4, false), new CDmvtRootMeanSquare(2.5f, 5, 9, true),
                new CDmvtRootMeanSquare(1, 10, 14, false), new CDmvtRootMeanSquare(3, 15, 19, true),
            };
            // The values come back in list order.
            Assert.Equal(new[] { 0.5f, 2.5f, 1, 3 }, CDmvtGeoRMS.GetRootMeanSquare(data));
            int[] start, end;
            // The defect segments are the entries flagged true, given by their start and end
            // positions.
            Assert.True(CDmvtGeoRMS.GetDefectPos(data, out start, out end));
            Assert.Equal(new[] { 5, 15 }, start);
            Assert.Equal(new[] { 9, 19 }, end);
            // With no flagged entry GetDefectPos returns false and leaves start null.
            Assert.False(CDmvtGeoRMS.GetDefectPos(data.Take(1).ToList(), out start, out end));
            Assert.Null(start);
        }
    }
}
