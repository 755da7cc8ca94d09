// Stand-in for the native vision library beneath Delta: alignment of a 3-axis motion table
// (image motion per pulse of each axis, and the pulses that bring the marks back) and of a robot
// (image-to-robot map and rotation centre from training moves, and the correction for a mark).
using System;
using System.Collections.Generic;
using System.IO;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static void* dmvtTableAlign3AxisParamCreate(int cam_number) => cam_number < 1 ? null : Handle.New(new TableAlignParam(cam_number));

        public static void dmvtTableAlign3AxisParamFree(void* param) => Handle.Free(param);

        public static int dmvtTableAlign3AxisParamGetCamNumber(void* p) => Handle.Get<TableAlignParam>(p)?.Pos.GetLength(0) ?? 0;

        public static int dmvtTableAlign3AxisParamSetTableType(void* p, en_DMVT_TA3AMC_TABLE_TYPE type) => Handle.With<TableAlignParam>(p, t => t.Type = type);

        public static en_DMVT_TA3AMC_TABLE_TYPE dmvtTableAlign3AxisParamGetTableType(void* p) => Handle.Get<TableAlignParam>(p)?.Type ?? 0;

        public static int dmvtTableAlign3AxisParamSetUmPerPulse(void* p, float value) => Handle.With<TableAlignParam>(p, t => t.UmPerPulse = value);

        public static float dmvtTableAlign3AxisParamGetUmPerPulse(void* p) => Handle.Get<TableAlignParam>(p)?.UmPerPulse ?? 0;

        public static int dmvtTableAlign3AxisParamSetXYPulse(void* p, float x, float y) => Handle.With<TableAlignParam>(p, t => (t.Pulse[0], t.Pulse[1]) = (x, y));

        public static int dmvtTableAlign3AxisParamSetAnglePulse(void* p, float large, float small) => Handle.With<TableAlignParam>(p, t => (t.Pulse[2], t.SmallAnglePulse) = (large, small));

        public static int dmvtTableAlign3AxisParamGetXYPulse(void* p, out float x, out float y) => AlignPair(Handle.Get<TableAlignParam>(p), t => (t.Pulse[0], t.Pulse[1]), out x, out y);

        public static int dmvtTableAlign3AxisParamGetAnglePulse(void* p, out float large, out float small) => AlignPair(Handle.Get<TableAlignParam>(p), t => (t.Pulse[2], t.SmallAnglePulse), out large, out small);

        public static int dmvtTableAlign3AxisParamSetPulseLimit(void* p, float v1, float v2, float v3) => Handle.With<TableAlignParam>(p, t => t.Limit = new[] { v1, v2, v3 });

        /// <summary>
        /// Records the image position of camera cam_id's mark: idx 0 at the start, 1, 2 and 3 after
        /// the training moves of the first, second and third axis.
        /// </summary>
        public static int dmvtTableAlign3AxisParamSetImagePos(void* p, int cam_id, int idx, float x, float y)
        {
            TableAlignParam t = Handle.Get<TableAlignParam>(p);
            if (t == null || cam_id < 0 || cam_id >= t.Pos.GetLength(0) || idx < 0 || idx > 3)
                return 0;
            t.Pos[cam_id, idx] = (x, y);
            return 1;
        }

        public static int dmvtTableAlign3AxisParamGetSerializingLen(void* p) => ParamBlock.GetSerializingLen(p);

        public static int dmvtTableAlign3AxisParamSerializing(void* p, sbyte* buf) => ParamBlock.Serializing(p, buf);

        public static int dmvtTableAlign3AxisParamDeSerializing(void* p, int len, sbyte* buf) => ParamBlock.DeSerializing(p, len, buf);

        public static int dmvtTableAlign3AxisTrainData(void* p) => Handle.Get<TableAlignParam>(p)?.Train() == true ? 1 : 0;

        public static void* dmvtMotionPulseParamCreate(int cam_number) => cam_number < 1 ? null : Handle.New(new MotionPulseParam(cam_number));

        public static void dmvtMotionPulseParamFree(void* param) => Handle.Free(param);

        public static int dmvtMotionPulseParamSetRefImgPos(void* p, int cam_id, float x, float y) => AlignSetMark(Handle.Get<MotionPulseParam>(p)?.Ref, cam_id, x, y);

        public static int dmvtMotionPulseParamSetCurImgPos(void* p, int cam_id, float x, float y) => AlignSetMark(Handle.Get<MotionPulseParam>(p)?.Cur, cam_id, x, y);

        public static int dmvtMotionPulseParamSetPulse(void* p, float dx, float dy, float dt) => Handle.With<MotionPulseParam>(p, m => m.Pulse = new double[] { dx, dy, dt });

        public static int dmvtMotionPulseParamGetPulse(void* p, out float dx, out float dy, out float dt)
        {
            double[] pulse = Handle.Get<MotionPulseParam>(p)?.Pulse ?? new double[3];
            (dx, dy, dt) = ((float)pulse[0], (float)pulse[1], (float)pulse[2]);
            return Handle.Get<MotionPulseParam>(p) == null ? 0 : 1;
        }

        /// <summary>
        /// Sets the motion pulse param's pulses to those that bring its current marks back to its
        /// reference marks; 0 (pulses unchanged) when untrained, unsolvable or beyond a limit.
        /// </summary>
        public static int dmvtCalcMotionPulse(void* param, void* motion_pulse)
        {
            TableAlignParam t = Handle.Get<TableAlignParam>(param);
            MotionPulseParam m = Handle.Get<MotionPulseParam>(motion_pulse);
            return t != null && m != null && t.Solve(m) ? 1 : 0;
        }

        private static int AlignSetMark((double X, double Y)[] marks, int cam_id, float x, float y)
        {
            if (marks == null || cam_id < 0 || cam_id >= marks.Length)
                return 0;
            marks[cam_id] = (x, y);
            return 1;
        }

        private static int AlignPair<T>(T target, Func<T, (float, float)> get, out float a, out float b) where T : class
        {
            (a, b) = target == null ? (0f, 0f) : get(target);
            return target == null ? 0 : 1;
        }

        public static void* dmvtRobotAlignParamCreate() => Handle.New(new RobotAlignParam());

        public static void dmvtRobotAlignParamFree(void* param) => Handle.Free(param);

        public static int dmvtRobotAlignSetMode(void* p, st_ROBOT_ALIGN_MODE mode) => Handle.With<RobotAlignParam>(p, r => r.Mode = mode);

        public static st_ROBOT_ALIGN_MODE dmvtRobotAlignGetMode(void* p) => Handle.Get<RobotAlignParam>(p)?.Mode ?? 0;

        public static int dmvtRobotAlignSetEyesOnHand(void* p, int flag) => Handle.With<RobotAlignParam>(p, r => r.EyesOnHand = flag != 0);

        public static int dmvtRobotAlignGetEyesOnHand(void* p) => Handle.Get<RobotAlignParam>(p)?.EyesOnHand == true ? 1 : 0;

        public static int dmvtRobotAlignSetOffset(void* p, int x, int y, int angle) => Handle.With<RobotAlignParam>(p, r => r.Offset = new[] { x, y, angle });

        public static int dmvtRobotAlignGetOffset(void* p, out int x, out int y, out int angle)
        {
            int[] offset = Handle.Get<RobotAlignParam>(p)?.Offset ?? new int[3];
            (x, y, angle) = (offset[0], offset[1], offset[2]);
            return Handle.Get<RobotAlignParam>(p) == null ? 0 : 1;
        }

        /// <summary>
        /// Records the mark's image position: idx 0 at the start, 1 after the X move, 2 after the Y
        /// move, 3 after the turn (each move from the start by the offsets).
        /// </summary>
        public static int dmvtRobotAlignSetXY(void* p, int idx, float x, float y) => AlignSetMark(Handle.Get<RobotAlignParam>(p)?.Pos, idx, x, y);

        public static int dmvtRobotAlignParamGetSerializingLen(void* p) => ParamBlock.GetSerializingLen(p);

        public static int dmvtRobotAlignParamSerializing(void* p, sbyte* buf) => ParamBlock.Serializing(p, buf);

        public static int dmvtRobotAlignParamDeSerializing(void* p, int len, sbyte* buf) => ParamBlock.DeSerializing(p, len, buf);

        public static int dmvtRobotAlignTrain(void* p) => Handle.Get<RobotAlignParam>(p)?.Train() == true ? 1 : 0;

        /// <summary>
        /// The robot correction that brings the mark found at (x, y), turned by angle (image
        /// degrees), back onto the reference (ref_x, ref_y); opt_dir 1 (NEGATIVE) reverses it.
        /// </summary>
        public static int dmvtRobotAlignApply(void* p, float ref_x, float ref_y, float x, float y, float angle, int opt_dir,
            out float dx, out float dy, out float dangle)
        {
            var r = Handle.Get<RobotAlignParam>(p)?.Apply((ref_x, ref_y), (x, y), angle);
            int sign = opt_dir == 1 ? -1 : 1;
            (dx, dy, dangle) = r == null ? (0f, 0f, 0f) : ((float)(sign * r.Value.X), (float)(sign * r.Value.Y), (float)(sign * r.Value.Angle));
            return r == null ? 0 : 1;
        }
    }

    /// <summary>
    /// The table's settings, per camera the mark's image positions at the start and after each
    /// axis's training move, and what training learns from them: per camera and axis the image
    /// motion of one pulse. Axis 3's training move is the large angle pulse.
    /// </summary>
    internal sealed class TableAlignParam : ParamBlock
    {
        internal en_DMVT_TA3AMC_TABLE_TYPE Type;
        internal float UmPerPulse, SmallAnglePulse;
        internal float[] Pulse = new float[3], Limit = new float[3];
        internal (double X, double Y)[,] Pos;
        internal (double X, double Y)[,] PerPulse;
        internal bool Trained;

        internal TableAlignParam(int cams)
        {
            Pos = new (double X, double Y)[cams, 4];
            PerPulse = new (double X, double Y)[cams, 3];
        }

        /// <summary>
        /// The axes that move: only the third (the turn) on an ONLY_T table, else all three.
        /// </summary>
        private int FirstAxis => Type == en_DMVT_TA3AMC_TABLE_TYPE.ONLY_T ? 2 : 0;

        internal bool Train()
        {
            Trained = false;
            for (int axis = FirstAxis; axis < 3; axis++)
            {
                if (Pulse[axis] == 0)
                    return false;
                for (int cam = 0; cam < Pos.GetLength(0); cam++)
                    PerPulse[cam, axis] = ((Pos[cam, axis + 1].X - Pos[cam, 0].X) / Pulse[axis], (Pos[cam, axis + 1].Y - Pos[cam, 0].Y) / Pulse[axis]);
            }
            return Trained = true;
        }

        /// <summary>
        /// The pulses n of the moving axes that minimise, over the cameras, |cur + sum n_a motion_a - ref|^2.
        /// </summary>
        internal bool Solve(MotionPulseParam m)
        {
            int cams = Pos.GetLength(0);
            if (!Trained || m.Ref.Length != cams)
                return false;
            var rows = new List<double[]>();
            var rhs = new List<double>();
            for (int cam = 0; cam < cams; cam++)
            {
                var rowX = new double[3 - FirstAxis];
                var rowY = new double[3 - FirstAxis];
                for (int axis = FirstAxis; axis < 3; axis++)
                    (rowX[axis - FirstAxis], rowY[axis - FirstAxis]) = PerPulse[cam, axis];
                rows.Add(rowX);
                rhs.Add(m.Ref[cam].X - m.Cur[cam].X);
                rows.Add(rowY);
                rhs.Add(m.Ref[cam].Y - m.Cur[cam].Y);
            }
            double[] n = PointFit.LeastSquares(rows, rhs);
            if (n == null)
                return false;
            var pulse = new double[3];
            Array.Copy(n, 0, pulse, FirstAxis, n.Length);
            for (int axis = 0; axis < 3; axis++)
                if (Limit[axis] > 0 && Math.Abs(pulse[axis]) > Limit[axis])
                    return false;
            m.Pulse = pulse;
            return true;
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Pos.GetLength(0));
            writer.Write((int)Type);
            writer.Write(UmPerPulse);
            writer.Write(SmallAnglePulse);
            for (int i = 0; i < 3; i++)
            {
                writer.Write(Pulse[i]);
                writer.Write(Limit[i]);
            }
            writer.Write(Trained);
            foreach (var p in Pos)
                writer.WritePoint(p);
            foreach (var p in PerPulse)
                writer.WritePoint(p);
        }

        protected override void Read(BinaryReader reader)
        {
            int cams = reader.ReadInt32();
            Pos = new (double X, double Y)[cams, 4];
            PerPulse = new (double X, double Y)[cams, 3];
            Type = (en_DMVT_TA3AMC_TABLE_TYPE)reader.ReadInt32();
            UmPerPulse = reader.ReadSingle();
            SmallAnglePulse = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
            {
                Pulse[i] = reader.ReadSingle();
                Limit[i] = reader.ReadSingle();
            }
            Trained = reader.ReadBoolean();
            for (int cam = 0; cam < cams; cam++)
                for (int i = 0; i < 4; i++)
                    Pos[cam, i] = reader.ReadPoint();
            for (int cam = 0; cam < cams; cam++)
                for (int i = 0; i < 3; i++)
                    PerPulse[cam, i] = reader.ReadPoint();
        }
    }

    internal sealed class MotionPulseParam
    {
        internal readonly (double X, double Y)[] Ref, Cur;
        internal double[] Pulse = new double[3];

        internal MotionPulseParam(int cams)
        {
            Ref = new (double X, double Y)[cams];
            Cur = new (double X, double Y)[cams];
        }
    }

    /// <summary>
    /// The robot alignment's settings (mode, camera on the robot, training moves X, Y and turn),
    /// the mark's image positions around the training moves, and the trained image-to-robot map A
    /// (null until trained) and rotation centre (image).
    /// </summary>
    internal sealed class RobotAlignParam : ParamBlock
    {
        internal st_ROBOT_ALIGN_MODE Mode;
        internal bool EyesOnHand;
        internal int[] Offset = new int[3];
        internal (double X, double Y)[] Pos = new (double X, double Y)[4];
        internal double[] A;
        internal (double X, double Y) Centre;

        /// <summary>
        /// A from the start and the X and Y move positions; in XY_THETA mode the rotation centre
        /// from the start and turn positions.
        /// </summary>
        internal bool Train()
        {
            A = null;
            double[] a = PointFit.Affine(new[] { Pos[0], Pos[1], Pos[2] }, new (double X, double Y)[] { (0, 0), (Offset[0], 0), (0, Offset[1]) });
            var centre = a == null || Mode == st_ROBOT_ALIGN_MODE.XY ? Centre
                : PointFit.TurnCentre(new[] { Pos[0], Pos[3] }, new double[] { 0, Offset[2] * PointFit.TurnSign(a, EyesOnHand) });
            if (a == null || centre == null)
                return false;
            (A, Centre) = (a, centre.Value);
            return true;
        }

        /// <summary>
        /// In XY_THETA mode the turn that undoes the mark's angle about the rotation centre, then the
        /// shift that takes the mark onto the reference, in robot units.
        /// </summary>
        internal (double X, double Y, double Angle)? Apply((double X, double Y) reference, (double X, double Y) mark, double angle)
        {
            if (A == null)
                return null;
            double turn = 0;
            if (Mode == st_ROBOT_ALIGN_MODE.XY_THETA)
            {
                mark = PointFit.Move(mark, -angle, Centre, (0, 0));
                turn = -angle * PointFit.TurnSign(A, EyesOnHand);
            }
            var r = PointFit.Apply(A, reference);
            var m = PointFit.Apply(A, mark);
            return (r.X - m.X, r.Y - m.Y, turn);
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write((int)Mode);
            writer.Write(EyesOnHand);
            foreach (int v in Offset)
                writer.Write(v);
            foreach (var p in Pos)
                writer.WritePoint(p);
            writer.Write(A != null);
            foreach (double v in A ?? new double[0])
                writer.Write(v);
            writer.WritePoint(Centre);
        }

        protected override void Read(BinaryReader reader)
        {
            Mode = (st_ROBOT_ALIGN_MODE)reader.ReadInt32();
            EyesOnHand = reader.ReadBoolean();
            for (int i = 0; i < 3; i++)
                Offset[i] = reader.ReadInt32();
            for (int i = 0; i < 4; i++)
                Pos[i] = reader.ReadPoint();
            A = reader.ReadBoolean() ? new double[6] : null;
            for (int i = 0; A != null && i < 6; i++)
                A[i] = reader.ReadDouble();
            Centre = reader.ReadPoint();
        }
    }
}
