using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.ExceptionServices;

namespace Delta
{
    /// <summary>
    /// The edge position tracer that CDmvtLineFitting and CDmvtCircleFitting hold. A run lays scan
    /// lines across its search regions as the move of the run places them: across rectangles and
    /// rotated rectangles in ScanDir, along the radii of rings and arcs. Each line is BlockWidth
    /// wide and BlockShift from the next. It takes the first edge of EdgeType on each line, and with
    /// InspectFlag fits a line and a circle through those points. Other region shapes get no lines.
    /// </summary>
    [Serializable]
    public class CDmvtEdgePosTracing : CDmvtAlgoBase
    {
        [NonSerialized]
        private unsafe void* mParam;

        [NonSerialized]
        private unsafe void* mOutput;

        /// <summary>
        /// The move of the last run, which CloneRunTimeROI applies; null before the first run.
        /// </summary>
        [NonSerialized]
        private CDmvtRigidTrans mRunTrans;

        public CDmvtEdgePosTracing()
        {
            bool success = false;
            try
            {
                Initialize();
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Reads the settings and search regions that GetObjectData writes.
        /// </summary>
        internal unsafe CDmvtEdgePosTracing(SerializationInfo info, StreamingContext context)
        {
            bool success = false;
            try
            {
                List<string> names = CloneSerializeInfo(info);
                Initialize();
                if (names != null && names.IndexOf("ParameterLen") > -1 && names.IndexOf("Parameters") > -1)
                {
                    int len = info.GetInt32("ParameterLen");
                    byte[] bytes = info.GetValue("Parameters", typeof(byte[])) as byte[];
                    if (bytes != null && len > 0 && bytes.Length >= len)
                    {
                        fixed (byte* buf = bytes)
                        {
                            Module1.dmvtEdgePosTracingParamDeSerializing(mParam, len, (sbyte*)buf);
                        }
                    }
                }
                DeSerializeAlgoBaseData(info, context);
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        private unsafe void Initialize()
        {
            mParam = Module1.dmvtEdgePosTracingParamCreate();
            mOutput = Module1.dmvtEdgePosTracingOutputCreate();
            if (mParam == null || mOutput == null)
            {
                throw new OutOfMemoryException();
            }
        }

        public override unsafe void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int len = Module1.dmvtEdgePosTracingParamGetSerializingLen(mParam);
                info.AddValue("ParameterLen", len);
                if (len > 0)
                {
                    byte[] bytes = new byte[len];
                    fixed (byte* buf = bytes)
                    {
                        Module1.dmvtEdgePosTracingParamSerializing(mParam, (sbyte*)buf);
                    }
                    info.AddValue("Parameters", bytes, bytes.GetType());
                }
                SerializeAlgoBaseData(info, context);
            }
        }

        /// <summary>
        /// True once PrepareExecute has drawn the register mask from at least one search region.
        /// </summary>
        public bool IsReadyExecute
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return PrepareExecuteIsReady(); }
        }

        public unsafe float BlockWidth
        {
            get { return Module1.dmvtEdgePosTracingParamGetBlockWidth(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetBlockWidth(mParam, value))
                    OnPropertyChanged("BlockWidth");
            }
        }

        public unsafe float BlockShift
        {
            get { return Module1.dmvtEdgePosTracingParamGetBlockShift(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetBlockShift(mParam, value))
                    OnPropertyChanged("BlockShift");
            }
        }

        public unsafe int NoiseLevel
        {
            get { return Module1.dmvtEdgePosTracingParamGetNoiseLevel(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetNoiseLevel(mParam, value))
                    OnPropertyChanged("NoiseLevel");
            }
        }

        public unsafe int SmoothLevel
        {
            get { return Module1.dmvtEdgePosTracingParamGetSmoothLevel(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetSmoothLevel(mParam, value))
                    OnPropertyChanged("SmoothLevel");
            }
        }

        public unsafe int EdgeStrength
        {
            get { return Module1.dmvtEdgePosTracingParamGetEdgeStrength(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetEdgeStrength(mParam, value))
                    OnPropertyChanged("EdgeStrength");
            }
        }

        public unsafe bool FindThinLine
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return 1 == Module1.dmvtEdgePosTracingParamGetFindThinLine(mParam); }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetFindThinLine(mParam, value ? 1 : 0))
                    OnPropertyChanged("FindThinLine");
            }
        }

        public unsafe CDMVT_EDGE_TRACE_DIR EdgeType
        {
            get { return (CDMVT_EDGE_TRACE_DIR)Module1.dmvtEdgePosTracingParamGetEdgeType(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetEdgeType(mParam, (en_DMVT_EDGE_TRACE_DIR)value))
                    OnPropertyChanged("EdgeType");
            }
        }

        public unsafe CDMVT_EDGE_SCAN_DIR ScanDir
        {
            get { return (CDMVT_EDGE_SCAN_DIR)Module1.dmvtEdgePosTracingParamGetScanDir(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetScanDir(mParam, (en_DMVT_EDGE_SCAN_DIR)value))
                    OnPropertyChanged("ScanDir");
            }
        }

        /// <summary>
        /// Degrees from the x axis toward the y axis at which the radial lines of a whole ring start.
        /// </summary>
        public unsafe float StartAngle
        {
            get { return Module1.dmvtEdgePosTracingParamGetStartAngle(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetStartAngle(mParam, value))
                    OnPropertyChanged("StartAngle");
            }
        }

        /// <summary>
        /// The scan line whose profile CloneValidPointProfile gives.
        /// </summary>
        public unsafe int ProfileID
        {
            get { return Module1.dmvtEdgePosTracingParamGetProfileID(mParam); }
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetProfileID(mParam, value))
                    OnPropertyChanged("ProfileID");
            }
        }

        /// <summary>
        /// Whether a run fits the line and the circle through the edges it finds.
        /// </summary>
        public unsafe bool InspectFlag
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (1 == Module1.dmvtEdgePosTracingParamSetInspectFlag(mParam, value ? 1 : 0))
                    OnPropertyChanged("InspectFlag");
            }
        }

        /// <summary>
        /// The number of scan lines on which the last run found an edge.
        /// </summary>
        public unsafe int ValidNumber
        {
            get { return Module1.dmvtEdgePosTracingOutputGetValidNum(mOutput); }
        }

        /// <summary>
        /// The number of scan lines of the last run.
        /// </summary>
        public unsafe int ProfileNumber
        {
            get { return Module1.dmvtEdgePosTracingOutputGetProfileNum(mOutput); }
        }

        /// <summary>
        /// The largest less the smallest distance of the edge points from the fitted centre.
        /// </summary>
        public unsafe float Roundness
        {
            get { return Module1.dmvtEdgePosTracingOutputGetRoundness(mOutput); }
        }

        /// <summary>
        /// Each component of the move from its own source: the rotate and ROI centre x from cx, y
        /// from cy, the offsets from dx and dy, the angle and mode from dtheta. A missing source
        /// gives 0.
        /// </summary>
        internal static CDmvtRigidTrans Compose(CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            float rx = 0, ry = 0, roi_x = 0, roi_y = 0, ox = 0, oy = 0, angle = 0;
            cx?.GetRotateCenter(out rx, out _);
            cx?.GetRoiCenter(out roi_x, out _);
            cy?.GetRotateCenter(out _, out ry);
            cy?.GetRoiCenter(out _, out roi_y);
            dx?.GetOffset(out ox, out _, out _);
            dy?.GetOffset(out _, out oy, out _);
            dtheta?.GetOffset(out _, out _, out angle);
            return new CDmvtRigidTrans(dtheta?.GetReferenceMode() ?? DMVT_REF_MODE.SAME_SRC, ox, oy, angle, rx, ry, roi_x, roi_y);
        }

        /// <summary>
        /// The corner and the ends of the two sides from it (top left, top right, bottom left
        /// before any turn) of a rectangle or rotated rectangle under trans (null for no move);
        /// null for other shapes.
        /// </summary>
        internal static PointF[] Corners(CDmvtRoi roi, CDmvtRigidTrans trans)
        {
            PointF[] c = (roi as CDmvtRectRoi)?.GetFourCorner() ?? (roi as CDmvtRotRectRoi)?.GetFourCorner();
            if (c == null)
                return null;
            PointF[] sides = { c[0], c[1], c[3] };
            for (int i = 0; trans != null && i < sides.Length; i++)
                sides[i] = trans.Map(sides[i].X, sides[i].Y);
            return sides;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            return Execute(gray, Compose(cx, cy, dx, dy, dtheta));
        }

        /// <summary>
        /// Runs on gray with the search regions placed by in_trans (null for no move).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            List<CDmvtRoi> rois = GetSearchRoiHandle();
            if (gray == null || mParam == null || rois == null)
                return false;
            CDmvtRigidTrans trans = new CDmvtRigidTrans();
            if (in_trans != null)
                SetRigidTrans(in_trans, trans);
            mRunTrans = trans;
            float angle;
            trans.GetOffset(out _, out _, out angle);
            Module1.dmvtEdgePosTracingParamClearRoi(mParam);
            foreach (CDmvtRoi roi in rois)
            {
                PointF[] c = Corners(roi, trans);
                CDmvtRingRoi ring = roi as CDmvtRingRoi;
                CDmvtArcRoi arc = roi as CDmvtArcRoi;
                if (c != null)
                    Module1.dmvtEdgePosTracingParamAddRectRoi(mParam, c[0].X, c[0].Y, c[1].X, c[1].Y, c[2].X, c[2].Y);
                else if (ring != null)
                {
                    PointF centre = trans.Map(ring.X, ring.Y);
                    Module1.dmvtEdgePosTracingParamAddArcRoi(mParam, centre.X, centre.Y, ring.InnerRadius, ring.OuterRadius, angle, angle + 360);
                }
                else if (arc != null)
                {
                    int x, y, inner, outer;
                    float start, end;
                    arc.GetRoi(out x, out y, out inner, out outer, out start, out end);
                    PointF centre = trans.Map(x, y);
                    Module1.dmvtEdgePosTracingParamAddArcRoi(mParam, centre.X, centre.Y, inner, outer, start + angle, end + angle);
                }
            }
            return 1 == Module1.dmvtRunEdgePosTracing(gray.GetHandle(), mParam, mOutput);
        }

        /// <summary>
        /// Copies of the search regions as the last run placed them: rectangles turned by the run
        /// become rotated rectangles, rounded to whole pixels. Copies as they are before any run.
        /// </summary>
        public List<CDmvtRoi> CloneRunTimeROI()
        {
            List<CDmvtRoi> rois = CloneSearchROI();
            float dx = 0, dy = 0, angle = 0;
            mRunTrans?.GetOffset(out dx, out dy, out angle);
            for (int i = 0; rois != null && (dx != 0 || dy != 0 || angle != 0) && i < rois.Count; i++)
            {
                CDmvtRoi roi = rois[i];
                PointF[] c = Corners(roi, mRunTrans);
                CDmvtRingRoi ring = roi as CDmvtRingRoi;
                CDmvtArcRoi arc = roi as CDmvtArcRoi;
                if (c != null)
                {
                    float w = Distance(c[0], c[1]), h = Distance(c[0], c[2]);
                    rois[i] = new CDmvtRotRectRoi((int)Math.Round((c[1].X + c[2].X) / 2), (int)Math.Round((c[1].Y + c[2].Y) / 2),
                        (int)Math.Round(w / 2), (int)Math.Round(h / 2), (float)(Math.Atan2(c[1].Y - c[0].Y, c[1].X - c[0].X) * 180 / Math.PI));
                    rois[i].DrawValue = roi.DrawValue;
                }
                else if (ring != null)
                {
                    PointF centre = mRunTrans.Map(ring.X, ring.Y);
                    ring.SetRoi((int)Math.Round(centre.X), (int)Math.Round(centre.Y), ring.InnerRadius, ring.OuterRadius);
                }
                else if (arc != null)
                {
                    int x, y, inner, outer;
                    float start, end;
                    arc.GetRoi(out x, out y, out inner, out outer, out start, out end);
                    PointF centre = mRunTrans.Map(x, y);
                    arc.SetRoi((int)Math.Round(centre.X), (int)Math.Round(centre.Y), inner, outer, start + angle, end + angle);
                }
            }
            return rois;
        }

        private static float Distance(PointF a, PointF b)
        {
            return (float)Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
        }

        private unsafe T[] CloneValid<T>(Func<float, float, float, T> pick)
        {
            int count = ValidNumber;
            if (count <= 0)
                return null;
            T[] values = new T[count];
            for (int i = 0; i < count; i++)
            {
                float x, y, dist;
                Module1.dmvtEdgePosTracingOutputGetValidPoint(mOutput, i, out x, out y, out dist);
                values[i] = pick(x, y, dist);
            }
            return values;
        }

        /// <summary>
        /// The edge points of the last run, one per scan line that has one; null when none.
        /// </summary>
        public PointF[] CloneValidPoint()
        {
            return CloneValid((x, y, dist) => new PointF(x, y));
        }

        /// <summary>
        /// For each edge point, its distance from the start of its scan line, the reference point of
        /// that line's profile.
        /// </summary>
        public float[] CloneValidPointToRefPointDistance()
        {
            return CloneValid((x, y, dist) => dist);
        }

        /// <summary>
        /// The gray profile of scan line ProfileID in the last run, a sample a pixel; null when there
        /// is no such line.
        /// </summary>
        public unsafe byte[] CloneValidPointProfile()
        {
            int id = ProfileID;
            int len = Module1.dmvtEdgePosTracingOutputGetProfile(mOutput, id, null);
            if (len <= 0)
                return null;
            byte[] profile = new byte[len];
            fixed (byte* buf = profile)
            {
                Module1.dmvtEdgePosTracingOutputGetProfile(mOutput, id, buf);
            }
            return profile;
        }

        /// <summary>
        /// The fitted line: x = a y + b or y = a x + b as type says, and its direction in degrees
        /// from the x axis toward the y axis; LINE_FITTING_IS_FAILURE when there is none.
        /// </summary>
        public unsafe void GetLineFittingOutput(out CDMVT_LINE_EQUATION_TYPE type, out float coeff_a, out float coeff_b, out float angle)
        {
            int lineType;
            Module1.dmvtEdgePosTracingOutputGetLine(mOutput, out lineType, out coeff_a, out coeff_b, out angle);
            type = (CDMVT_LINE_EQUATION_TYPE)lineType;
        }

        /// <summary>
        /// The fitted circle and the root mean square difference of the edge points' distances from
        /// its radius; false when there is none.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetRadius(out float radius, out float x, out float y, out float error)
        {
            return 1 == Module1.dmvtEdgePosTracingOutputGetCircle(mOutput, out radius, out x, out y, out error);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetCircleXY(out float x, out float y)
        {
            return GetRadius(out _, out x, out y, out _);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Module1.dmvtEdgePosTracingParamFree(mParam);
                    mParam = null;
                    Module1.dmvtEdgePosTracingOutputFree(mOutput);
                    mOutput = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
