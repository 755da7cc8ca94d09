/*
 * Exercises CDmvtShapeFinder and CDmvtShapeSorter on synthetic gray scenes that Scene draws from
 * shape predicates placed at chosen centres and angles. A finder is trained on a 25 × 25 rectangle
 * around one shape of a model image, then run on a scene. The found pose must lie within one pixel
 * and one degree of where Scene put the shape. The cases cover rejecting other shapes, ink
 * polarity, an angle range that invalidates a trained model, contour inspection of a damaged
 * shape, edge extraction, and BinaryFormatter round trips that must reproduce the same results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaShapeMatchingTests
    {
        // Shapes about their centre: an L of 21 x 21 with arms 7 wide, a plus of the same size, a disc.
        private static readonly Func<float, float, bool> L = (x, y) => Math.Abs(x) <= 10 && Math.Abs(y) <= 10 && (x <= -4 || y >= 4);
        /// <summary>
        /// Both bars of the plus are 7 wide (|min| ≤ 3) and 21 long (|max| ≤ 10).
        /// </summary>
        private static readonly Func<float, float, bool> Plus = (x, y) => Math.Min(Math.Abs(x), Math.Abs(y)) <= 3 && Math.Max(Math.Abs(x), Math.Abs(y)) <= 10;
        /// <summary>
        /// The disc has radius 9, so it is 19 pixels across.
        /// </summary>
        private static readonly Func<float, float, bool> Disc = (x, y) => x * x + y * y <= 81;

        /// <summary>
        /// A w x h gray image, ink where a shape lies and 240 - ink elsewhere; each shape is centred
        /// on (x, y) and turned by angle degrees (y down, as CDmvtRigidTrans turns).
        /// </summary>
        private static CDmvtImage Scene(int w, int h, byte ink, params (Func<float, float, bool> Shape, float X, float Y, float Angle)[] shapes)
        {
            var pixels = new byte[w * h];
            for (int i = 0; i < pixels.Length; i++)
            {
                // Every pixel starts as the background 240 − ink, and later shapes overwrite
                // earlier ones where they overlap.
                pixels[i] = (byte)(240 - ink);
                foreach (var s in shapes)
                {
                    // dx and dy are the pixel's offset from the shape centre, in whole pixels
                    // taken from the row-major index.
                    double rad = s.Angle * Math.PI / 180, dx = i % w - s.X, dy = i / w - s.Y;
                    // The offset is turned by −angle into the shape's own frame before the test,
                    // so the drawn shape appears turned by +angle. For example, at 90° a pixel at
                    // dx = 0, dy = 5 tests the shape at (5, 0).
                    if (s.Shape((float)(dx * Math.Cos(rad) + dy * Math.Sin(rad)), (float)(-dx * Math.Sin(rad) + dy * Math.Cos(rad))))
                        pixels[i] = ink;
                }
            }
            return DeltaImageTests.Gray(w, h, pixels);
        }

        /// <summary>
        /// Trains finder on the shape at (x, y) of img, with a 25 x 25 model rectangle about it.
        /// </summary>
        private static void Train(CDmvtShapeFinder finder, CDmvtImage img, int x, int y)
        {
            // Score 0.7 sets the match threshold and TargetCnt 3 allows up to three results, so a
            // single hit comes from the scene, not from the count limit.
            finder.Score = 0.7f;
            finder.TargetCnt = 3;
            // The rectangle covers x − 12 .. x + 12, which leaves two pixels of margin around a 21
            // × 21 shape.
            finder.AddModelROI(new CDmvtRectRoi(x - 12, y - 12, 25, 25));
            Assert.Equal(1, finder.Train(img));
        }

        private static List<CDmvtShapeFinderOutput> Find(CDmvtShapeFinder finder, CDmvtImage scene, bool ok = true)
        {
            var found = new List<CDmvtShapeFinderOutput>();
            // The trans list is passed empty. ok is the expected return value: false when there is
            // no trained model or the model was invalidated.
            Assert.Equal(ok, finder.Execute(scene, new List<CDmvtRigidTrans>(), found));
            return found;
        }

        private static T RoundTrip<T>(T obj)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, obj);
            stream.Position = 0;
            // Serializes to a memory stream and reads back a new object, which lets the cases
            // check that trained state survives.
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        private static void AssertPose(float x, float y, float angle, CDmvtShapeFinderOutput found)
        {
            // A pose is accepted within one pixel and one degree either way.
            Assert.InRange(found.X, x - 1, x + 1);
            Assert.InRange(found.Y, y - 1, y + 1);
            Assert.InRange(found.Angle, angle - 1, angle + 1);
        }

        [Fact]
        public void FindsTheShiftedTurnedShapeAndNotAnother()
        {
            using (var finder = new CDmvtShapeFinder())
            using (CDmvtImage model = Scene(40, 40, 200, (L, 20, 20, 0)))
            using (CDmvtImage scene = Scene(72, 64, 200, (L, 46.4f, 37.7f, 20), (Disc, 16, 40, 0), (Plus, 16, 14, 0)))
            {
                finder.AddSearchROI(new CDmvtRectRoi(0, 0, 72, 64));
                // Before training there is no model, so Execute returns false and adds nothing.
                Assert.Empty(Find(finder, scene, false));
                Train(finder, model, 20, 20);
                List<CDmvtShapeFinderOutput> found = Find(finder, scene);
                // The disc and the plus must give no hit, even though TargetCnt allows three.
                Assert.Single(found);
                AssertPose(46.4f, 37.7f, 20, found[0]);
                // The model's corner (8, 8) lies 12 left of and 12 above its centre.
                double rad = 20 * Math.PI / 180;
                // Turning (−12, −12) by 20° gives x = −12 cos 20° + 12 sin 20° ≈ −7.2 and y = −12
                // sin 20° − 12 cos 20° ≈ −15.4, so the origin lies near (39.2, 22.3).
                Assert.InRange(found[0].OriX, 46.4 - 12 * Math.Cos(rad) + 12 * Math.Sin(rad) - 1, 46.4 - 12 * Math.Cos(rad) + 12 * Math.Sin(rad) + 1);
                Assert.InRange(found[0].OriY, 37.7 - 12 * Math.Sin(rad) - 12 * Math.Cos(rad) - 1, 37.7 - 12 * Math.Sin(rad) - 12 * Math.Cos(rad) + 1);
            }
        }

        [Fact]
        public void PolarityAndAngleRangeRuleOutAMatch()
        {
            using (var finder = new CDmvtShapeFinder())
            using (CDmvtImage model = Scene(40, 40, 200, (L, 20, 20, 0)))
            using (CDmvtImage scene = Scene(50, 50, 40, (L, 24, 25, 20)))
            {
                finder.AddSearchROI(new CDmvtRectRoi(0, 0, 50, 50));
                Train(finder, model, 20, 20);
                // The scene's L is dark (40) on 200, while the model's is 200 on 40. With polarity
                // respected nothing matches, yet Execute still returns true.
                Assert.Empty(Find(finder, scene));
                finder.IgnorePolarity = true;
                AssertPose(24, 25, 20, Find(finder, scene)[0]);
                // Narrowing the angle range to at most 10° clears ModelIsValid, and Execute then
                // fails until Train is called again.
                finder.AngleUpper = 10;
                Assert.False(finder.ModelIsValid);
                Assert.Empty(Find(finder, scene, false));
                Assert.Equal(1, finder.Train(model));
                // After retraining, the 20° turn lies outside the range, so the search succeeds
                // but finds nothing.
                Assert.Empty(Find(finder, scene));
            }
        }

        [Fact]
        public void ContourInspectionMarksTheErasedCornerMissing()
        {
            using (var finder = new CDmvtShapeFinder())
            using (CDmvtImage model = Scene(40, 40, 200, (L, 20, 20, 0)))
            using (CDmvtImage scene = Scene(60, 60, 200, ((x, y) => L(x, y) && (x > -7 || y < 7), 30, 30, 0)))
            {
                // The scene's L lacks its corner from (20, 37) to (23, 40).
                finder.AddSearchROI(new CDmvtRectRoi(0, 0, 60, 60));
                Train(finder, model, 20, 20);
                finder.InspectionDeviationThresh = 1;
                Assert.Single(Find(finder, scene));
                var contour = new List<CDmvtContourInfo>();
                // Index 0 picks the single match found above; each entry carries a point's X, Y
                // and Exist flag.
                Assert.True(finder.ContourInspection(scene, 0, contour));
                Assert.Contains(contour, p => !p.Exist);
                foreach (CDmvtContourInfo p in contour)
                    Assert.True(p.Exist || (p.X <= 25 && p.Y >= 35), $"({p.X}, {p.Y})");
            }
        }

        [Fact]
        public void TrainingWithAMaskFailsForAModelOutsideTheImage()
        {
            using (var finder = new CDmvtShapeFinder())
            using (CDmvtImage model = Scene(40, 40, 200, (L, 20, 20, 0)))
            {
                // Left of the image, so both crops come back null.
                finder.AddModelROI(new CDmvtRectRoi(-30, 8, 25, 25));
                // The second argument is the mask image. With the rectangle at x −30..−6, Train
                // reports 0 and the finder stays invalid.
                Assert.Equal(0, finder.Train(model, model));
                Assert.False(finder.ModelIsValid);
            }
        }

        [Fact]
        public void ModelEdgePointsLieOnTheShapesBorder()
        {
            using (var finder = new CDmvtShapeFinder())
            using (CDmvtImage model = Scene(40, 40, 200, (L, 20, 20, 0)))
            {
                finder.AddModelROI(new CDmvtRectRoi(8, 8, 25, 25));
                // GetModelEdge here needs only the model ROI, not a prior Train.
                System.Drawing.Point[] edge = finder.GetModelEdge(model);
                Assert.NotEmpty(edge);
                // Points come in the model rectangle's frame; a border pixel has a 3 x 3 neighbour
                // on the other side of the L's outline.
                foreach (System.Drawing.Point p in edge)
                    Assert.True(Enumerable.Range(0, 9).Any(k => L(p.X - 13 + k % 3, p.Y - 13 + k / 3) != L(p.X - 12, p.Y - 12)), p.ToString());
            }
        }

        [Fact]
        public void TrainedFinderRoundTripFindsTheSameMatch()
        {
            using (var finder = new CDmvtShapeFinder())
            using (CDmvtImage model = Scene(40, 40, 200, (L, 20, 20, 0)))
            using (CDmvtImage scene = Scene(50, 50, 200, (L, 27, 22, -35)))
            {
                finder.AddSearchROI(new CDmvtRectRoi(0, 0, 50, 50));
                Train(finder, model, 20, 20);
                CDmvtShapeFinderOutput found = Find(finder, scene)[0];
                // The −35° turn checks matching in the opposite direction of rotation.
                AssertPose(27, 22, -35, found);
                using (CDmvtShapeFinder copy = RoundTrip(finder))
                {
                    CDmvtShapeFinderOutput again = Find(copy, scene)[0];
                    // Values are compared exactly, not within a tolerance, so the copy's trained
                    // model must behave exactly like the original's.
                    Assert.Equal(new[] { found.X, found.Y, found.Angle, found.Score }, new[] { again.X, again.Y, again.Angle, again.Score });
                }
            }
        }

        [Fact]
        public void SorterTagsEachHitWithItsModelAndSortsThem()
        {
            using (var sorter = new CDmvtShapeSorter())
            using (CDmvtImage model = Scene(84, 44, 200, (L, 20, 20, 0), (Plus, 60, 20, 0)))
            using (CDmvtImage scene = Scene(90, 50, 200, (Plus, 22, 26, 30), (L, 64, 24, -15)))
            {
                // Each CreateShapeFinder call adds a finder; the first is trained on the L, which
                // becomes model 0, and the second on the plus, which becomes model 1, both from
                // the same image.
                Train(sorter.CreateShapeFinder(), model, 20, 20);
                Train(sorter.CreateShapeFinder(), model, 60, 20);
                // Registers the two trained finders with the sorter before it searches; the call
                // must report true.
                Assert.True(sorter.SetRegisterModel());
                sorter.SortType = CDMVT_SHAPE_SORTING_CRITERIA.HORIZ_ASCENDING;
                sorter.AddSearchROI(new CDmvtRectRoi(0, 0, 90, 50));
                Assert.True(sorter.Execute(scene, null));
                using (CDmvtShapeSorter copy = RoundTrip(sorter))
                {
                    Assert.True(copy.Execute(scene, null));
                    foreach (List<CDmvtShapeSorterOutput> hits in new[] { sorter.CloneOutput(), copy.CloneOutput() })
                    {
                        // HORIZ_ASCENDING orders hits by X: the plus near x 22 comes first with
                        // ModelID 1, then the L near x 64 with 0. This holds for both the original
                        // and the copy.
                        Assert.Equal(new[] { 1f, 0f }, hits.ConvertAll(h => h.ModelID));
                        Assert.InRange(hits[0].X, 21, 23);
                        Assert.InRange(hits[0].Y, 25, 27);
                        Assert.InRange(hits[1].X, 63, 65);
                        Assert.InRange(hits[1].Y, 23, 25);
                        // Only the L's angle is checked; the plus looks the same after a 90° turn.
                        Assert.InRange(hits[1].Angle, -16, -14);
                    }
                }
            }
        }
    }
}
