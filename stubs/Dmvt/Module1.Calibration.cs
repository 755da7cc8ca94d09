// Stand-in for the native vision library beneath Delta: the coordinate calibration (image
// to robot positions, rotation centre) and the coordinator that turns each camera's reference and
// current marks into a robot correction through the calibrations.
using System;
using System.Collections.Generic;
using System.IO;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtCoorCaliParamCreate() => Handle.New(new CoorCaliParam());

        public static void dmvtCoorCaliParamFree(void* param) => Handle.Free(param);

        public static void dmvtCoorCaliParamFree(IntPtr param) => Handle.Free(param.ToPointer());

        public static int dmvtCoorCaliNumPlaceSet(void* p, int num) => Handle.With<CoorCaliParam>(p, c => c.NumPlace = num);

        public static int dmvtCoorCaliImageSizeSet(void* p, int w, int h) => Handle.With<CoorCaliParam>(p, c => (c.Width, c.Height) = (w, h));

        public static int dmvtCoorCaliImageSizeGet(void* p, out int w, out int h)
        {
            CoorCaliParam c = Handle.Get<CoorCaliParam>(p);
            (w, h) = c == null ? (0, 0) : (c.Width, c.Height);
            return c == null ? 0 : 1;
        }

        public static int dmvtCoorCaliRefMotionAngleSet(void* p, float angle) => Handle.With<CoorCaliParam>(p, c => c.MotionAngle = angle);

        public static float dmvtCoorCaliRefMotionAngleGet(void* p) => Handle.Get<CoorCaliParam>(p)?.MotionAngle ?? 0;

        public static int dmvtCoorCaliLearningModeSet(void* p, en_DMVT_CC_LEARNING_MODE mode) => Handle.With<CoorCaliParam>(p, c => c.Learning = mode);

        public static en_DMVT_CC_LEARNING_MODE dmvtCoorCaliLearningModeGet(void* p) => Handle.Get<CoorCaliParam>(p)?.Learning ?? 0;

        public static int dmvtCoorCaliCamMountTypeSet(void* p, en_DMVT_CC_CAMERA_MOUNT_TYPE type) => Handle.With<CoorCaliParam>(p, c => c.Mount = type);

        public static en_DMVT_CC_CAMERA_MOUNT_TYPE dmvtCoorCaliCamMountTypeGet(void* p) => Handle.Get<CoorCaliParam>(p)?.Mount ?? 0;

        public static int dmvtCoorCaliEstimationMethodSet(void* p, en_DMVT_CC_RC_ESTIMATION_METHOD method) => Handle.With<CoorCaliParam>(p, c => c.Estimation = method);

        public static en_DMVT_CC_RC_ESTIMATION_METHOD dmvtCoorCaliEstimationMethodGet(void* p) => Handle.Get<CoorCaliParam>(p)?.Estimation ?? 0;

        public static int dmvtCoorCaliRobotPosAdd(void* p, float x, float y) => Handle.With<CoorCaliParam>(p, c => c.Robot.Add((x, y)));

        public static int dmvtCoorCaliRobotPosDelete(void* p, int idx) => CaliRemoveAt(Handle.Get<CoorCaliParam>(p)?.Robot, idx);

        public static int dmvtCoorCaliRobotPosGetNum(void* p) => Handle.Get<CoorCaliParam>(p)?.Robot.Count ?? 0;

        public static int dmvtCoorCaliRobotPosGet(void* p, int idx, out float x, out float y) => CaliItemAt(Handle.Get<CoorCaliParam>(p)?.Robot, idx, out x, out y);

        public static int dmvtCoorCaliImagePosAdd(void* p, float x, float y) => Handle.With<CoorCaliParam>(p, c => c.Image.Add((x, y)));

        public static int dmvtCoorCaliImagePosDelete(void* p, int idx) => CaliRemoveAt(Handle.Get<CoorCaliParam>(p)?.Image, idx);

        public static int dmvtCoorCaliImagePosGetNum(void* p) => Handle.Get<CoorCaliParam>(p)?.Image.Count ?? 0;

        public static int dmvtCoorCaliImagePosGet(void* p, int idx, out float x, out float y) => CaliItemAt(Handle.Get<CoorCaliParam>(p)?.Image, idx, out x, out y);

        public static int dmvtCoorCaliImageAnglePosAdd(void* p, float x, float y) => Handle.With<CoorCaliParam>(p, c => c.ImageAngle.Add((x, y)));

        public static int dmvtCoorCaliImageAnglePosDelete(void* p, int idx) => CaliRemoveAt(Handle.Get<CoorCaliParam>(p)?.ImageAngle, idx);

        public static int dmvtCoorCaliImageAnglePosGetNum(void* p) => Handle.Get<CoorCaliParam>(p)?.ImageAngle.Count ?? 0;

        public static int dmvtCoorCaliImageAnglePosGet(void* p, int idx, out float x, out float y) => CaliItemAt(Handle.Get<CoorCaliParam>(p)?.ImageAngle, idx, out x, out y);

        public static int dmvtCoorCaliRobotRotateAngleAdd(void* p, float angle) => Handle.With<CoorCaliParam>(p, c => c.RobotAngle.Add(angle));

        public static int dmvtCoorCaliRobotRotateAngleDelete(void* p, int idx) => CaliRemoveAt(Handle.Get<CoorCaliParam>(p)?.RobotAngle, idx);

        public static int dmvtCoorCaliRobotRotateAngleGetNum(void* p) => Handle.Get<CoorCaliParam>(p)?.RobotAngle.Count ?? 0;

        public static float dmvtCoorCaliRobotRotateAngleGet(void* p, int idx)
        {
            List<double> angles = Handle.Get<CoorCaliParam>(p)?.RobotAngle;
            return angles != null && idx >= 0 && idx < angles.Count ? (float)angles[idx] : 0;
        }

        /// <summary>
        /// A new model learnt from the param's positions, or null when they do not fix one.
        /// </summary>
        public static void* dmvtCoorCaliTrain(void* param)
        {
            CoorCaliModel model = Handle.Get<CoorCaliParam>(param)?.Train();
            return model == null ? null : Handle.New(model);
        }

        public static void dmvtCoorCaliModelFree(void* model) => Handle.Free(model);

        public static int dmvtCoorCaliModelGetSerializingLen(void* model) => ParamBlock.GetSerializingLen(model);

        public static int dmvtCoorCaliModelSerializing(void* model, sbyte* buf) => ParamBlock.Serializing(model, buf);

        /// <summary>
        /// A new model read from the len bytes that dmvtCoorCaliModelSerializing wrote; null when they
        /// are not one.
        /// </summary>
        public static void* dmvtCoorCaliModelDeSerializing(int len, sbyte* buf) => CaliRead<CoorCaliModel>(len, buf);

        /// <summary>
        /// The handle of a new T read from len bytes of buf, or null when they are not one.
        /// </summary>
        private static void* CaliRead<T>(int len, sbyte* buf) where T : ParamBlock, new()
        {
            void* block = Handle.New(new T());
            if (ParamBlock.DeSerializing(block, len, buf) == 1)
                return block;
            Handle.Free(block);
            return null;
        }

        private static int CaliRemoveAt<T>(List<T> list, int idx)
        {
            if (list == null || idx < 0 || idx >= list.Count)
                return 0;
            list.RemoveAt(idx);
            return 1;
        }

        private static int CaliItemAt(IList<(double X, double Y)> list, int idx, out float x, out float y) =>
            CaliPos(list != null && idx >= 0 && idx < list.Count ? list[idx] : ((double X, double Y)?)null, out x, out y);

        private static int CaliPos((double X, double Y)? p, out float x, out float y)
        {
            (x, y) = p == null ? (0f, 0f) : ((float)p.Value.X, (float)p.Value.Y);
            return p == null ? 0 : 1;
        }

        // The coordinator: its param block and model list are held as IntPtr.

        public static IntPtr dmvtCoorCaliCoordinatorParamCreate() => new IntPtr(Handle.New(new CoordinatorParam()));

        private static int CoorParam(IntPtr p, Action<CoordinatorParam> act) => Handle.With(p.ToPointer(), act);

        private static CoordinatorParam CoorParam(IntPtr p) => Handle.Get<CoordinatorParam>(p.ToPointer());

        private static CameraMarks CoorCamAt(IntPtr p, int idx)
        {
            List<CameraMarks> cams = CoorParam(p)?.Cams;
            return cams != null && idx >= 0 && idx < cams.Count ? cams[idx] : null;
        }

        /// <summary>
        /// Runs act on camera idx of the coordinator: 0 when there is no such camera.
        /// </summary>
        private static int CoorCam(IntPtr p, int idx, Action<CameraMarks> act)
        {
            CameraMarks marks = CoorCamAt(p, idx);
            if (marks == null)
                return 0;
            act(marks);
            return 1;
        }

        public static int dmvtCoorCaliCamNumSet(IntPtr p, int num) => num < 0 ? 0 : CoorParam(p, c => c.SetCamNum(num));

        public static int dmvtCoorCaliCamNumGet(IntPtr p) => CoorParam(p)?.Cams.Count ?? 0;

        public static int dmvtCoorCaliOffsetFlagSet(IntPtr p, int flag) => CoorParam(p, c => c.OffsetFlag = flag);

        public static int dmvtCoorCaliOffsetFlagGet(IntPtr p) => CoorParam(p)?.OffsetFlag ?? 0;

        public static int dmvtCoorCaliRobotApplicationTypeSet(IntPtr p, en_DMVT_ROBOT_APPLICATION_TYPE type) => CoorParam(p, c => c.Type = type);

        public static en_DMVT_ROBOT_APPLICATION_TYPE dmvtCoorCaliRobotApplicationTypeGet(IntPtr p) => CoorParam(p)?.Type ?? 0;

        public static int dmvtCoorCaliRobotSetCustomRotateCenterFlag(IntPtr p, int flag) => CoorParam(p, c => c.CustomCentre = flag != 0);

        public static int dmvtCoorCaliRobotRotateXYSet(IntPtr p, float x, float y) => CoorParam(p, c => c.Robot = (x, y));

        public static int dmvtCoorCaliRobotRotateXYGet(IntPtr p, out float x, out float y) => CaliPos(CoorParam(p)?.Robot, out x, out y);

        public static int dmvtCoorCaliRobotAngleSet(IntPtr p, float angle) => CoorParam(p, c => c.RobotAngle = angle);

        public static float dmvtCoorCaliRobotAngleGet(IntPtr p) => CoorParam(p)?.RobotAngle ?? 0;

        public static int dmvtCoorCaliRefAngleSet(IntPtr p, float angle) => CoorParam(p, c => c.RefAngle = angle);

        public static float dmvtCoorCaliRefAngleGet(IntPtr p) => CoorParam(p)?.RefAngle ?? 0;

        public static int dmvtCoorCaliCurrentAngleSet(IntPtr p, float angle) => CoorParam(p, c => c.CurAngle = angle);

        public static float dmvtCoorCaliCurrentAngleGet(IntPtr p) => CoorParam(p)?.CurAngle ?? 0;

        public static int dmvtCoorCaliRefPosSet(IntPtr p, int idx, float x, float y) => CoorCam(p, idx, m => m.Ref = (x, y));

        public static int dmvtCoorCaliRefPosGet(IntPtr p, int idx, out float x, out float y) => CaliPos(CoorCamAt(p, idx)?.Ref, out x, out y);

        public static int dmvtCoorCaliCurrentPosSet(IntPtr p, int idx, float x, float y) => CoorCam(p, idx, m => m.Cur = (x, y));

        public static int dmvtCoorCaliCurrentPosGet(IntPtr p, int idx, out float x, out float y) => CaliPos(CoorCamAt(p, idx)?.Cur, out x, out y);

        public static int dmvtCoorCaliRefCapturePosSet(IntPtr p, int idx, float x, float y) => CoorCam(p, idx, m => m.RefCapture = (x, y));

        public static int dmvtCoorCaliRefCapturePosGet(IntPtr p, int idx, out float x, out float y) => CaliPos(CoorCamAt(p, idx)?.RefCapture, out x, out y);

        public static int dmvtCoorCaliCurCapturePosSet(IntPtr p, int idx, float x, float y) => CoorCam(p, idx, m => m.CurCapture = (x, y));

        public static int dmvtCoorCaliCurCapturePosGet(IntPtr p, int idx, out float x, out float y) => CaliPos(CoorCamAt(p, idx)?.CurCapture, out x, out y);

        public static int dmvtCoorCaliRefCaptureAngleSet(IntPtr p, int idx, float angle) => CoorCam(p, idx, m => m.RefCaptureAngle = angle);

        public static float dmvtCoorCaliRefCaptureAngleGet(IntPtr p, int idx) => CoorCamAt(p, idx)?.RefCaptureAngle ?? 0;

        public static int dmvtCoorCaliCurCaptureAngleSet(IntPtr p, int idx, float angle) => CoorCam(p, idx, m => m.CurCaptureAngle = angle);

        public static float dmvtCoorCaliCurCaptureAngleGet(IntPtr p, int idx) => CoorCamAt(p, idx)?.CurCaptureAngle ?? 0;

        public static IntPtr dmvtCoorCaliModelListCreate() => new IntPtr(Handle.New(new CoorCaliModelList()));

        public static void dmvtCoorCaliModelListFree(IntPtr list) => Handle.Free(list.ToPointer());

        /// <summary>
        /// Appends the model to the list; a trained model never changes, so the list shares it.
        /// </summary>
        public static int dmvtCoorCaliModelAdd(IntPtr list, void* model)
        {
            CoorCaliModel m = Handle.Get<CoorCaliModel>(model);
            return m == null ? 0 : Handle.With<CoorCaliModelList>(list.ToPointer(), l => l.Models.Add(m));
        }

        public static int dmvtCoorCaliModelListGetSize(IntPtr list) => Handle.Get<CoorCaliModelList>(list.ToPointer())?.Models.Count ?? 0;

        public static int dmvtCoorCaliModelListGetSerializingLen(IntPtr list) => ParamBlock.GetSerializingLen(list.ToPointer());

        public static int dmvtCoorCaliModelListSerializing(IntPtr list, sbyte* buf) => ParamBlock.Serializing(list.ToPointer(), buf);

        public static int dmvtCoorCaliModelListDeSerializing(IntPtr list, int len, sbyte* buf) => ParamBlock.DeSerializing(list.ToPointer(), len, buf);

        /// <summary>
        /// The coordinator's correction (x, y, angle) from the marks and the list's models; 0 when
        /// there are not enough cameras or models for the application type.
        /// </summary>
        public static int dmvtCoorCaliRun(IntPtr param, IntPtr list, out float x, out float y, out float angle)
        {
            var r = CoorParam(param)?.Run(Handle.Get<CoorCaliModelList>(list.ToPointer())?.Models);
            (x, y, angle) = r == null ? (0f, 0f, 0f) : ((float)r.Value.X, (float)r.Value.Y, (float)r.Value.Angle);
            return r == null ? 0 : 1;
        }
    }

    /// <summary>
    /// The calibrator's settings and the positions it learns from: image and robot positions of the
    /// same places, and the image positions taken at the robot rotate angles.
    /// </summary>
    internal sealed class CoorCaliParam
    {
        internal int NumPlace, Width, Height;
        internal float MotionAngle;
        internal en_DMVT_CC_LEARNING_MODE Learning;
        internal en_DMVT_CC_CAMERA_MOUNT_TYPE Mount;
        internal en_DMVT_CC_RC_ESTIMATION_METHOD Estimation;
        internal readonly List<(double X, double Y)> Robot = new List<(double X, double Y)>();
        internal readonly List<(double X, double Y)> Image = new List<(double X, double Y)>();
        internal readonly List<(double X, double Y)> ImageAngle = new List<(double X, double Y)>();
        internal readonly List<double> RobotAngle = new List<double>();

        /// <summary>
        /// The least-squares affine map from the first NumPlace (all when 0) image positions to the
        /// robot positions, at least three; with ROTATION learning also the rotation centre, from a
        /// circle through the angle positions or from the turns between them, in robot coordinates.
        /// </summary>
        internal CoorCaliModel Train()
        {
            int n = NumPlace > 0 ? NumPlace : Image.Count;
            double[] a = n < 3 || Image.Count < n || Robot.Count < n ? null : PointFit.Affine(Image.GetRange(0, n), Robot.GetRange(0, n));
            if (a == null)
                return null;
            var model = new CoorCaliModel { A = a, EyeInHand = Mount == en_DMVT_CC_CAMERA_MOUNT_TYPE.EYE_IN_HAND };
            if (Learning == en_DMVT_CC_LEARNING_MODE.ROTATION)
            {
                int sign = PointFit.TurnSign(a, model.EyeInHand);
                var centre = Estimation == en_DMVT_CC_RC_ESTIMATION_METHOD.CIRCLE_FITTING ? PointFit.Circle(ImageAngle)
                    : RobotAngle.Count < ImageAngle.Count ? null : PointFit.TurnCentre(ImageAngle, RobotAngle.ConvertAll(t => t * sign));
                if (centre == null)
                    return null;
                model.Centre = PointFit.Apply(a, centre.Value);
            }
            return model;
        }
    }

    /// <summary>
    /// A trained calibration: the affine map A from image to robot positions, the rotation centre
    /// in robot coordinates (the origin when none was learnt) and whether the camera rides on the
    /// robot.
    /// </summary>
    internal sealed class CoorCaliModel : ParamBlock
    {
        internal double[] A = new double[6];
        internal (double X, double Y) Centre;
        internal bool EyeInHand;

        /// <summary>
        /// The robot-frame position of image point p. A camera on the robot sees a mark that the
        /// robot at capture would reach by moving capture - A(p).
        /// </summary>
        internal (double X, double Y) World((double X, double Y) p, (double X, double Y) capture)
        {
            var w = PointFit.Apply(A, p);
            return EyeInHand ? (capture.X - w.X, capture.Y - w.Y) : w;
        }

        protected override void Write(BinaryWriter writer)
        {
            foreach (double v in A)
                writer.Write(v);
            writer.WritePoint(Centre);
            writer.Write(EyeInHand);
        }

        protected override void Read(BinaryReader reader)
        {
            for (int i = 0; i < A.Length; i++)
                A[i] = reader.ReadDouble();
            Centre = reader.ReadPoint();
            EyeInHand = reader.ReadBoolean();
        }

        internal static CoorCaliModel Load(BinaryReader reader)
        {
            var model = new CoorCaliModel();
            model.Read(reader);
            return model;
        }
    }

    internal sealed class CoorCaliModelList : ParamBlock
    {
        internal readonly List<CoorCaliModel> Models = new List<CoorCaliModel>();

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Models.Count);
            foreach (CoorCaliModel m in Models)
                writer.Write(m.ToBytes());
        }

        protected override void Read(BinaryReader reader)
        {
            Models.Clear();
            for (int i = reader.ReadInt32(); i > 0; i--)
                Models.Add(CoorCaliModel.Load(reader));
        }
    }

    internal sealed class CameraMarks
    {
        internal (double X, double Y) Ref, Cur, RefCapture, CurCapture;
        internal float RefCaptureAngle, CurCaptureAngle;
    }

    /// <summary>
    /// The coordinator's settings and, per camera, the reference and current marks (image) with the
    /// robot positions and angles they were captured at.
    /// </summary>
    internal sealed class CoordinatorParam
    {
        internal readonly List<CameraMarks> Cams = new List<CameraMarks>();
        internal int OffsetFlag;
        internal bool CustomCentre;
        internal en_DMVT_ROBOT_APPLICATION_TYPE Type;
        internal float RefAngle, CurAngle, RobotAngle;
        internal (double X, double Y) Robot;

        internal void SetCamNum(int num)
        {
            while (Cams.Count < num)
                Cams.Add(new CameraMarks());
            Cams.RemoveRange(num, Cams.Count - num);
        }

        /// <summary>
        /// Maps each camera's marks to robot coordinates through its model and takes the part's move
        /// from reference to current as a turn about the rotation centre (the robot rotate XY when
        /// the custom flag is set, else the first model's) and a shift: for one camera the turn is
        /// the current angle less the reference angle, for several the least-squares rigid fit. The
        /// position compensation types give the move back (current onto reference), the robot
        /// position types the move itself. With the offset flag the result is that shift and turn;
        /// without it, the robot rotate pose carried by the move.
        /// </summary>
        internal (double X, double Y, double Angle)? Run(List<CoorCaliModel> models)
        {
            bool multi = Type == en_DMVT_ROBOT_APPLICATION_TYPE.PositionCompensationMultipleCamera ||
                Type == en_DMVT_ROBOT_APPLICATION_TYPE.RobotPositionMultipleCamera;
            int n = multi ? Cams.Count : 1;
            if (models == null || Cams.Count < n || models.Count < n || (multi && n < 2))
                return null;
            var refs = new List<(double X, double Y)>();
            var curs = new List<(double X, double Y)>();
            for (int i = 0; i < n; i++)
            {
                refs.Add(models[i].World(Cams[i].Ref, Cams[i].RefCapture));
                curs.Add(models[i].World(Cams[i].Cur, Cams[i].CurCapture));
            }
            var c = CustomCentre ? Robot : models[0].Centre;
            double angle;
            (double X, double Y) d;
            if (multi)
            {
                var (a, t) = PointFit.Rigid(refs, curs);
                var rc = PointFit.Rotate(c, a);
                (angle, d) = (a, (t.X + rc.X - c.X, t.Y + rc.Y - c.Y));
            }
            else
            {
                angle = CurAngle - RefAngle;
                var turned = PointFit.Move(refs[0], angle, c, (0, 0));
                d = (curs[0].X - turned.X, curs[0].Y - turned.Y);
            }
            if (Type == en_DMVT_ROBOT_APPLICATION_TYPE.PositionCompensationSingleCamera ||
                Type == en_DMVT_ROBOT_APPLICATION_TYPE.PositionCompensationMultipleCamera)
            {
                angle = -angle;
                var back = PointFit.Rotate(d, angle);
                d = (-back.X, -back.Y);
            }
            if (OffsetFlag != 0)
                return (d.X, d.Y, angle);
            var pose = PointFit.Move(Robot, angle, c, d);
            return (pose.X, pose.Y, RobotAngle + angle);
        }
    }
}
