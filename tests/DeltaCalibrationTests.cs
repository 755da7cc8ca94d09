using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Delta;
using Xunit;

namespace Tests
{
    public class DeltaCalibrationTests
    {
        /// <summary>
        /// A calibrator of the mirrored map robot = (x / 2 + 10, 100 - y / 2), trained on four
        /// places, with the rotation centre at image (40, 60), robot (30, 70): the mark at image
        /// (60, 60) turned by the robot through 90 and 180 degrees shows at (40, 40) and (20, 60),
        /// the mirror turning it the other way in the image.
        /// </summary>
        private static CDmvtCalibrator Calibrator(DMVT_ALGO_CC_RC_ESTIMATION_METHOD method)
        {
            var cal = new CDmvtCalibrator();
            foreach (var (x, y) in new[] { (0f, 0f), (100f, 0f), (0f, 100f), (100f, 100f) })
            {
                Assert.True(cal.AddImagePosition(x, y));
                Assert.True(cal.AddRobotPosition(x / 2 + 10, 100 - y / 2));
            }
            foreach (var (x, y, turn) in new[] { (60f, 60f, 0f), (40f, 40f, 90f), (20f, 60f, 180f) })
            {
                Assert.True(cal.AddImageAnglePosition(x, y));
                Assert.True(cal.AddRobotRotateAngle(turn));
            }
            Assert.True(cal.SetLearningMode(DMVT_ALGO_CC_LEARNING_MODE.ROTATION));
            Assert.True(cal.SetEstimationMethod(method));
            Assert.True(cal.Train());
            return cal;
        }

        /// <summary>
        /// One camera's compensation: the reference mark at image (40, 40) is robot (30, 80); the
        /// current one, at image (22, 56), is robot (21, 72): the part turned 90 degrees about the
        /// centre (30, 70) and moved by (1, 2). Turning it back by -90 about the centre and moving
        /// it by (-2, 1) puts it on the reference. A serialized copy of the coordinator, which
        /// carries the calibration as its model list, gives the same.
        /// </summary>
        private static void AssertCompensates(CDmvtCalibrator cal)
        {
            using (var coordinator = new CDmvtCoordinator())
            {
                Assert.True(coordinator.SetCamNum(1));
                Assert.True(coordinator.SetApplicationType(DMVT_ALGO_APPLICATION_TYPE.PositionCompensationSingleCamera));
                Assert.True(coordinator.SetOffsetFlag(DMVT_ALGO_OFFSET_FLAG_STATUS.ENABLE));
                Assert.True(coordinator.AddToCoordinatorModelList(cal));
                coordinator.SetRefPos(0, 40, 40);
                coordinator.SetCurrentPos(0, 22, 56);
                coordinator.SetCurrentAngle(90);
                using (CDmvtCoordinator copy = RoundTrip(coordinator))
                {
                    foreach (CDmvtCoordinator c in new[] { coordinator, copy })
                    {
                        Assert.True(c.Execute());
                        c.GetCoordinatorOutput(out float x, out float y, out float angle);
                        Assert.Equal(-2, x, 3);
                        Assert.Equal(1, y, 3);
                        Assert.Equal(-90, angle, 3);
                    }
                }
            }
        }

        [Theory]
        [InlineData(DMVT_ALGO_CC_RC_ESTIMATION_METHOD.CIRCLE_FITTING)]
        [InlineData(DMVT_ALGO_CC_RC_ESTIMATION_METHOD.ROTATE_ANGLE)]
        public void CalibratedCoordinatorTurnsAndMovesOneMarkBack(DMVT_ALGO_CC_RC_ESTIMATION_METHOD method)
        {
            using (CDmvtCalibrator cal = Calibrator(method))
            {
                AssertCompensates(cal);
            }
        }

        [Fact]
        public void CalibratorWithoutEnoughPositionsMakesNoModel()
        {
            using (CDmvtCalibrator cal = Calibrator(DMVT_ALGO_CC_RC_ESTIMATION_METHOD.ROTATE_ANGLE))
            using (var coordinator = new CDmvtCoordinator())
            {
                Assert.True(cal.DeleteRobotRotateAngle(2));
                Assert.False(cal.Train());
                Assert.True(cal.SetEstimationMethod(DMVT_ALGO_CC_RC_ESTIMATION_METHOD.CIRCLE_FITTING));
                Assert.True(cal.Train());
                Assert.True(cal.DeleteImagePosition(0) && cal.DeleteImagePosition(0));
                Assert.False(cal.Train());
                Assert.False(cal.ModelIsValid);
                Assert.False(coordinator.AddToCoordinatorModelList(cal));
                Assert.True(coordinator.SetCamNum(1));
                Assert.False(coordinator.AlgoIsValid);
                Assert.False(coordinator.Execute());
            }
        }

        [Fact]
        public void TrainedCalibratorSurvivesSerialization()
        {
            using (CDmvtCalibrator cal = Calibrator(DMVT_ALGO_CC_RC_ESTIMATION_METHOD.ROTATE_ANGLE))
            using (CDmvtCalibrator copy = RoundTrip(cal))
            {
                Assert.True(copy.ModelIsValid);
                AssertCompensates(copy);
                // Trained again from the positions and settings read back.
                Assert.True(copy.Train());
                AssertCompensates(copy);
            }
        }

        /// <summary>
        /// Two cameras on the calibration above see marks at robot (30, 80) and (50, 80); the part
        /// turns 90 degrees about the robot rotate point (30, 70) and moves by (1, 2), to robot
        /// (21, 72) and (21, 92). The robot at (30, 70), angle 5, follows it to (31, 72), angle 95.
        /// </summary>
        [Fact]
        public void CoordinatorFitsTheMoveOfSeveralMarksForTheRobot()
        {
            using (CDmvtCalibrator cal = Calibrator(DMVT_ALGO_CC_RC_ESTIMATION_METHOD.CIRCLE_FITTING))
            using (var coordinator = new CDmvtCoordinator())
            {
                Assert.True(coordinator.SetCamNum(2));
                Assert.True(coordinator.SetApplicationType(DMVT_ALGO_APPLICATION_TYPE.RobotPositionMultipleCamera));
                Assert.True(coordinator.AddToCoordinatorModelList(cal));
                Assert.False(coordinator.Execute());
                Assert.True(coordinator.AddToCoordinatorModelList(cal));
                coordinator.UseCustomRotateCenter = true;
                Assert.True(coordinator.SetRobotRotateXY(30, 70));
                Assert.True(coordinator.SetRobotAngle(5));
                Assert.True(coordinator.SetRefPos(0, 40, 40) && coordinator.SetRefPos(1, 80, 40));
                Assert.True(coordinator.SetCurrentPos(0, 22, 56) && coordinator.SetCurrentPos(1, 22, 16));
                Assert.False(coordinator.SetCurrentPos(2, 0, 0));
                Assert.True(coordinator.Execute());
                coordinator.GetCoordinatorOutput(out float x, out float y, out float angle);
                Assert.Equal(31, x, 3);
                Assert.Equal(72, y, 3);
                Assert.Equal(95, angle, 3);
            }
        }

        /// <summary>
        /// Two cameras; per pulse, X moves both marks by (0.1, 0), Y by (0, 0.1) and the turn by
        /// (-0.02, 0.04) and (0.02, 0.04). Training moves 100, 100 and 50 pulses. A move of (30,
        /// -20, 25) pulses shifts the marks by (2.5, -1) and (3.5, -1); (-30, 20, -25) brings them back,
        /// also after a serialization round trip of the trained table.
        /// </summary>
        [Fact]
        public void TableAlignmentGivesBackThePulsesOfAMove()
        {
            using (var table = new CDmvtTableAlign3Axis(2))
            {
                table.PulseX = 100;
                table.PulseY = 100;
                table.LargePulseAngle = 50;
                float[,] pos = { { 10, 10, 20, 10, 10, 20, 9, 12 }, { 50, 10, 60, 10, 50, 20, 51, 12 } };
                for (int cam = 0; cam < 2; cam++)
                    for (int idx = 0; idx < 4; idx++)
                        Assert.True(table.SetImagePosition(cam, idx, pos[cam, 2 * idx], pos[cam, 2 * idx + 1]));
                Assert.False(table.CalcMotionPulse());
                Assert.True(table.Train());
                using (CDmvtTableAlign3Axis copy = RoundTrip(table))
                {
                    Assert.True(copy.SetRefImgPos(0, 10, 10) && copy.SetRefImgPos(1, 50, 10));
                    Assert.True(copy.SetCurImgPos(0, 12.5f, 9) && copy.SetCurImgPos(1, 53.5f, 9));
                    Assert.True(copy.CalcMotionPulse());
                    Assert.True(copy.GetMotionPulse(out float dx, out float dy, out float dt));
                    Assert.Equal(-30, dx, 3);
                    Assert.Equal(20, dy, 3);
                    Assert.Equal(-25, dt, 3);
                    Assert.True(copy.SetPulseLimit(100, 100, 20));
                    Assert.False(copy.CalcMotionPulse());
                }
            }
        }

        /// <summary>
        /// Training: the mark at image (50, 50) moves to (70, 50) with robot X +10, to (50, 70) with
        /// Y +10, and to (40, 60) with a turn of 90 (centre (40, 50)). Found at (44, 58) turned 90
        /// against the reference (50, 50): turned back about the centre it is at (48, 46), 1 and 2
        /// robot units off. Without turning, it is (3, -4) off. The trained alignment, with its
        /// positions and direction, runs after a serialization round trip.
        /// </summary>
        [Theory]
        [InlineData(DMVT_ROBOT_ALIGN_MODE.XY_THETA, DMVT_ROBOT_OPT_DIRECTION.POSITIVE, 1, 2, -90)]
        [InlineData(DMVT_ROBOT_ALIGN_MODE.XY_THETA, DMVT_ROBOT_OPT_DIRECTION.NEGATIVE, -1, -2, 90)]
        [InlineData(DMVT_ROBOT_ALIGN_MODE.XY, DMVT_ROBOT_OPT_DIRECTION.POSITIVE, 3, -4, 0)]
        public void RobotAlignmentCorrectsTheFoundMark(DMVT_ROBOT_ALIGN_MODE mode, DMVT_ROBOT_OPT_DIRECTION dir, float x, float y, float angle)
        {
            using (var align = new CDmvtRobotAlign())
            {
                align.AlignMode = mode;
                align.DeltaX = 10;
                align.DeltaY = 10;
                align.DeltaAngle = 90;
                Assert.True(align.SetXY(0, 50, 50) && align.SetXY(1, 70, 50) && align.SetXY(2, 50, 70) && align.SetXY(3, 40, 60));
                Assert.False(align.Execute(null, null));
                Assert.True(align.Train());
                align.RefPosX = align.RefPosY = 50;
                align.AlignPosX = 44;
                align.AlignPosY = 58;
                align.AlignAngle = 90;
                align.OptDirection = dir;
                using (CDmvtRobotAlign copy = RoundTrip(align))
                {
                    Assert.True(copy.Execute(null, null));
                    Robot_Align_Output output = copy.GetRobotAlignOutput();
                    Assert.Equal(x, output.X, 3);
                    Assert.Equal(y, output.Y, 3);
                    Assert.Equal(angle, output.Angle, 3);
                }
            }
        }

        /// <summary>
        /// Whether board point (u, v) is white: the board has 10 x 8 blocks of 6 (9 x 7 inner
        /// corners, corner (i, j) at (6 i + 6, 6 j + 6)), black at the top left, on white.
        /// </summary>
        private static bool White(double u, double v)
        {
            int i = (int)Math.Floor(u / 6), j = (int)Math.Floor(v / 6);
            return i < 0 || j < 0 || i > 9 || j > 7 || (i + j) % 2 == 1;
        }

        /// <summary>
        /// A 68 x 58 image whose pixel (x, y) shows the board at at(x, y), averaged over 4 x 4 samples.
        /// </summary>
        private static CDmvtImage Board(Func<double, double, (double U, double V)> at)
        {
            var pixels = new byte[68 * 58];
            for (int k = 0; k < pixels.Length; k++)
            {
                int sum = 0;
                for (int s = 0; s < 16; s++)
                {
                    var (u, v) = at(k % 68 - 0.375 + s % 4 * 0.25, k / 68 - 0.375 + s / 4 * 0.25);
                    sum += White(u, v) ? 255 : 0;
                }
                pixels[k] = (byte)(sum / 16);
            }
            return DeltaImageTests.Gray(68, 58, pixels);
        }

        /// <summary>
        /// The board drawn straight, its outer corner at (3.5, 3.5), so that its edges fall between pixels.
        /// </summary>
        private static CDmvtImage StraightBoard() => Board((x, y) => (x - 3.5, y - 3.5));

        [Fact]
        public void StraightCheckerboardDeWarpsToItself()
        {
            using (var cal = new CDmvtCamCalibration(9, 7, 6f))
            using (CDmvtImage img = StraightBoard())
            {
                Assert.Equal(9, cal.HorIntersectionNum);
                Assert.Equal(7, cal.VerIntersectionNum);
                Assert.Null(cal.GetDeWarpImage(img));
                Assert.True(cal.Train(img));
                using (CDmvtImage dewarped = cal.GetDeWarpImage(img))
                {
                    Assert.Equal(DeltaImageTests.Pixels(img), DeltaImageTests.Pixels(dewarped));
                }
            }
        }

        /// <summary>
        /// The board drawn with its rows bent down by 0.003 (x - 34)^2 (up to 2.7 pixels). De-warped
        /// to the WORLD grid of block 6, corner (i, j) at (6 i + 6, 6 j + 6), it is the board drawn
        /// straight there, but for the blur of resampling its edges (a corner half a pixel off
        /// makes an edge pixel 128 off).
        /// </summary>
        [Fact]
        public void BentCheckerboardDeWarpsOntoTheBoardGrid()
        {
            using (var cal = new CDmvtCamCalibration(9, 7, 6f) { CalibrationType = DMVT_CAM_CALI_TYPE.WORLD })
            using (CDmvtImage img = Board((x, y) => (x - 3.5, y - 3.5 - 0.003 * (x - 34) * (x - 34))))
            using (CDmvtImage grid = Board((x, y) => (x, y)))
            {
                Assert.True(cal.Train(img));
                using (CDmvtCamCalibration copy = RoundTrip(cal))
                using (CDmvtImage dewarped = copy.GetDeWarpImage(img))
                {
                    byte[] expected = DeltaImageTests.Pixels(grid), pixels = DeltaImageTests.Pixels(dewarped);
                    for (int k = 0; k < pixels.Length; k++)
                        Assert.True(Math.Abs(pixels[k] - expected[k]) <= 80, $"pixel ({k % 68}, {k / 68})");
                }
            }
        }

        [Fact]
        public void CheckerboardMapperKeepsTheCornersOfTheRightBoard()
        {
            using (var wrong = new CDmvtCheckerboardMapper(11, 7, 6f))
            using (var mapper = new CDmvtCheckerboardMapper(9, 7, 6f))
            using (CDmvtImage img = StraightBoard())
            {
                Assert.False(wrong.Train(img));
                Assert.Equal(0, Info(wrong).GetInt32("ModelSize"));
                Assert.True(mapper.Train(img));
                using (CDmvtCheckerboardMapper copy = RoundTrip(mapper))
                {
                    Assert.Equal(9, copy.HorIntersectionNum);
                    Assert.Equal(Info(mapper).GetValue("ShapeModel", typeof(byte[])), Info(copy).GetValue("ShapeModel", typeof(byte[])));
                }
            }
        }

        /// <summary>
        /// A copy of obj through BinaryFormatter.
        /// </summary>
        private static T RoundTrip<T>(T obj)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, obj);
            stream.Position = 0;
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        private static SerializationInfo Info(ISerializable obj)
        {
            var info = new SerializationInfo(obj.GetType(), new FormatterConverter());
            obj.GetObjectData(info, new StreamingContext());
            return info;
        }
    }
}
