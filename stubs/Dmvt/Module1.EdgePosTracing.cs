// Stand-in for the native vision library beneath Delta: the edge position tracing behind
// CDmvtEdgePosTracing, and so CDmvtLineFitting and CDmvtCircleFitting. The regions of a run are
// handed in as the move of the run places them; they are not part of the serialized settings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Delta
{
    public enum en_DMVT_EDGE_TRACE_DIR { LIGHT_TO_DARK = 0, DARK_TO_LIGHT, BOTH }
    public enum en_DMVT_EDGE_SCAN_DIR { LEFT_TO_RIGHT = 0, RIGHT_TO_LEFT, UP_TO_DOWN, DOWN_TO_UP, CENTER_TO_OUT = 8, OUT_TO_CENTER = 9 }

    public static unsafe partial class Module1
    {
        public static void* dmvtEdgePosTracingParamCreate() => Handle.New(new EdgePosTracingParam());

        public static int dmvtEdgePosTracingParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtEdgePosTracingParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtEdgePosTracingParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtEdgePosTracingParamFree(void* param) => Handle.Free(param);

        private static EdgePosTracingParam Tracing(void* param) => Handle.Get<EdgePosTracingParam>(param);

        private static int SetTracing(void* param, bool valid, Action<EdgePosTracingParam> set) =>
            valid ? Handle.With(param, set) : 0;

        public static int dmvtEdgePosTracingParamSetBlockWidth(void* param, float value) => SetTracing(param, value >= 1, p => p.Search.BlockWidth = value);

        public static float dmvtEdgePosTracingParamGetBlockWidth(void* param) => Tracing(param)?.Search.BlockWidth ?? 0;

        public static int dmvtEdgePosTracingParamSetBlockShift(void* param, float value) => SetTracing(param, value > 0, p => p.Search.BlockShift = value);

        public static float dmvtEdgePosTracingParamGetBlockShift(void* param) => Tracing(param)?.Search.BlockShift ?? 0;

        public static int dmvtEdgePosTracingParamSetNoiseLevel(void* param, int value) => SetTracing(param, value >= 0, p => p.Search.NoiseLevel = value);

        public static int dmvtEdgePosTracingParamGetNoiseLevel(void* param) => Tracing(param)?.Search.NoiseLevel ?? 0;

        public static int dmvtEdgePosTracingParamSetSmoothLevel(void* param, int value) => SetTracing(param, value >= 0, p => p.Search.SmoothLevel = value);

        public static int dmvtEdgePosTracingParamGetSmoothLevel(void* param) => Tracing(param)?.Search.SmoothLevel ?? 0;

        public static int dmvtEdgePosTracingParamSetEdgeStrength(void* param, int value) => SetTracing(param, value >= 0, p => p.Search.EdgeStrength = value);

        public static int dmvtEdgePosTracingParamGetEdgeStrength(void* param) => Tracing(param)?.Search.EdgeStrength ?? 0;

        public static int dmvtEdgePosTracingParamSetFindThinLine(void* param, int value) => SetTracing(param, true, p => p.Search.FindThinLine = value != 0);

        public static int dmvtEdgePosTracingParamGetFindThinLine(void* param) => Tracing(param)?.Search.FindThinLine == true ? 1 : 0;

        public static int dmvtEdgePosTracingParamSetEdgeType(void* param, en_DMVT_EDGE_TRACE_DIR value) =>
            SetTracing(param, Enum.IsDefined(typeof(en_DMVT_EDGE_TRACE_DIR), value), p => p.Search.Polarity = (int)value);

        public static en_DMVT_EDGE_TRACE_DIR dmvtEdgePosTracingParamGetEdgeType(void* param) => (en_DMVT_EDGE_TRACE_DIR)(Tracing(param)?.Search.Polarity ?? 0);

        public static int dmvtEdgePosTracingParamSetScanDir(void* param, en_DMVT_EDGE_SCAN_DIR value) =>
            SetTracing(param, Enum.IsDefined(typeof(en_DMVT_EDGE_SCAN_DIR), value), p => p.ScanDir = value);

        public static en_DMVT_EDGE_SCAN_DIR dmvtEdgePosTracingParamGetScanDir(void* param) => Tracing(param)?.ScanDir ?? 0;

        public static int dmvtEdgePosTracingParamSetStartAngle(void* param, float value) => SetTracing(param, true, p => p.StartAngle = value);

        public static float dmvtEdgePosTracingParamGetStartAngle(void* param) => Tracing(param)?.StartAngle ?? 0;

        public static int dmvtEdgePosTracingParamSetProfileID(void* param, int value) => SetTracing(param, value >= 0, p => p.ProfileID = value);

        public static int dmvtEdgePosTracingParamGetProfileID(void* param) => Tracing(param)?.ProfileID ?? 0;

        public static int dmvtEdgePosTracingParamSetInspectFlag(void* param, int value) => SetTracing(param, true, p => p.InspectFlag = value != 0);

        public static int dmvtEdgePosTracingParamClearRoi(void* param) => Handle.With<EdgePosTracingParam>(param, p => p.Regions.Clear());

        /// <summary>
        /// A rectangle with corner (x0, y0) and sides to (x1, y1) and (x3, y3), scanned along the
        /// first side for LEFT_TO_RIGHT and RIGHT_TO_LEFT, along the second for UP_TO_DOWN and
        /// DOWN_TO_UP.
        /// </summary>
        public static int dmvtEdgePosTracingParamAddRectRoi(void* param, float x0, float y0, float x1, float y1, float x3, float y3) =>
            Handle.With<EdgePosTracingParam>(param, p => p.Regions.Add((img, q) => q.ScanRect(img, new PointF(x0, y0), new PointF(x1, y1), new PointF(x3, y3))));

        /// <summary>
        /// A ring sector, scanned along its radii: inward for OUT_TO_CENTER, else outward. A whole
        /// ring (end - start of 360 or more) starts StartAngle further on.
        /// </summary>
        public static int dmvtEdgePosTracingParamAddArcRoi(void* param, float cx, float cy, float inner, float outer, float start, float end) =>
            Handle.With<EdgePosTracingParam>(param, p => p.Regions.Add((img, q) =>
            {
                float turn = end - start >= 360 ? q.StartAngle : 0;
                return q.Search.Arc(img, cx, cy, inner, outer, start + turn, end + turn, q.ScanDir == en_DMVT_EDGE_SCAN_DIR.OUT_TO_CENTER);
            }));

        public static void* dmvtEdgePosTracingOutputCreate() => Handle.New(new EdgePosTracingOutput());

        public static void dmvtEdgePosTracingOutputFree(void* output) => Handle.Free(output);

        /// <summary>
        /// Traces the edges in the regions on img; with the inspect flag, fits the line and the
        /// circle through them. 1 when there are edges and, with the flag, a fit.
        /// </summary>
        public static int dmvtRunEdgePosTracing(void* img, void* param, void* output)
        {
            NativeImage image = NativeImage.Of(img);
            EdgePosTracingParam p = Tracing(param);
            EdgePosTracingOutput o = Handle.Get<EdgePosTracingOutput>(output);
            if (image == null || p == null || o == null)
                return 0;
            o.Run(image, p);
            return o.Valid.Count > 0 && (!p.InspectFlag || o.LineType != 2 || o.HasCircle) ? 1 : 0;
        }

        public static int dmvtEdgePosTracingOutputGetValidNum(void* output) => Handle.Get<EdgePosTracingOutput>(output)?.Valid.Count ?? 0;

        public static int dmvtEdgePosTracingOutputGetProfileNum(void* output) => Handle.Get<EdgePosTracingOutput>(output)?.Lines.Count ?? 0;

        /// <summary>
        /// The idx-th edge point and its distance from the start of its scan line.
        /// </summary>
        public static int dmvtEdgePosTracingOutputGetValidPoint(void* output, int idx, out float x, out float y, out float dist)
        {
            List<ScanLine> valid = Handle.Get<EdgePosTracingOutput>(output)?.Valid;
            bool ok = valid != null && idx >= 0 && idx < valid.Count;
            PointF p = ok ? valid[idx].At(valid[idx].Edge) : PointF.Empty;
            x = p.X;
            y = p.Y;
            dist = ok ? valid[idx].Edge : 0;
            return ok ? 1 : 0;
        }

        /// <summary>
        /// Writes the gray profile of scan line id to buf (unless null) and returns its length; 0 when
        /// there is no such line.
        /// </summary>
        public static int dmvtEdgePosTracingOutputGetProfile(void* output, int id, byte* buf)
        {
            List<ScanLine> lines = Handle.Get<EdgePosTracingOutput>(output)?.Lines;
            if (lines == null || id < 0 || id >= lines.Count)
                return 0;
            float[] profile = lines[id].Profile;
            for (int i = 0; buf != null && i < profile.Length; i++)
                buf[i] = (byte)Math.Round(profile[i]);
            return profile.Length;
        }

        public static int dmvtEdgePosTracingOutputGetLine(void* output, out int type, out float a, out float b, out float angle)
        {
            EdgePosTracingOutput o = Handle.Get<EdgePosTracingOutput>(output);
            type = o?.LineType ?? 2;
            a = o?.A ?? 0;
            b = o?.B ?? 0;
            angle = type != 2 ? Fit.Angle(type, a) : 0;
            return type != 2 ? 1 : 0;
        }

        public static int dmvtEdgePosTracingOutputGetCircle(void* output, out float radius, out float cx, out float cy, out float error)
        {
            EdgePosTracingOutput o = Handle.Get<EdgePosTracingOutput>(output);
            bool ok = o != null && o.HasCircle;
            radius = ok ? o.R : 0;
            cx = ok ? o.Cx : 0;
            cy = ok ? o.Cy : 0;
            error = ok ? o.Error : 0;
            return ok ? 1 : 0;
        }

        public static float dmvtEdgePosTracingOutputGetRoundness(void* output) => Handle.Get<EdgePosTracingOutput>(output)?.Roundness ?? 0;
    }

    internal sealed class EdgePosTracingParam : ParamBlock
    {
        internal readonly EdgeSearch Search = new EdgeSearch();
        internal en_DMVT_EDGE_SCAN_DIR ScanDir;
        internal float StartAngle;
        internal int ProfileID;
        internal bool InspectFlag;
        internal readonly List<Func<NativeImage, EdgePosTracingParam, List<ScanLine>>> Regions = new List<Func<NativeImage, EdgePosTracingParam, List<ScanLine>>>();

        protected override void Write(BinaryWriter writer)
        {
            Search.Write(writer);
            writer.Write((int)ScanDir);
            writer.Write(StartAngle);
            writer.Write(ProfileID);
            writer.Write(InspectFlag);
        }

        protected override void Read(BinaryReader reader)
        {
            Search.Read(reader);
            ScanDir = (en_DMVT_EDGE_SCAN_DIR)reader.ReadInt32();
            StartAngle = reader.ReadSingle();
            ProfileID = reader.ReadInt32();
            InspectFlag = reader.ReadBoolean();
        }

        internal List<ScanLine> ScanRect(NativeImage img, PointF p0, PointF p1, PointF p3)
        {
            bool reverse = ScanDir == en_DMVT_EDGE_SCAN_DIR.RIGHT_TO_LEFT || ScanDir == en_DMVT_EDGE_SCAN_DIR.DOWN_TO_UP;
            return ScanDir == en_DMVT_EDGE_SCAN_DIR.UP_TO_DOWN || ScanDir == en_DMVT_EDGE_SCAN_DIR.DOWN_TO_UP ?
                Search.Rect(img, p0, p3, p1, reverse) : Search.Rect(img, p0, p1, p3, reverse);
        }
    }

    internal sealed class EdgePosTracingOutput
    {
        internal List<ScanLine> Lines = new List<ScanLine>(), Valid = new List<ScanLine>();
        internal int LineType = 2;
        internal float A, B, Cx, Cy, R, Error, Roundness;
        internal bool HasCircle;

        /// <summary>
        /// Roundness is the spread of the points' distances from the fitted centre (largest less
        /// smallest); Error their root mean square difference from the radius.
        /// </summary>
        internal void Run(NativeImage img, EdgePosTracingParam p)
        {
            Lines = p.Regions.SelectMany(region => region(img, p)).ToList();
            Valid = Lines.Where(line => !float.IsNaN(line.Edge)).ToList();
            List<PointF> pts = Valid.Select(line => line.At(line.Edge)).ToList();
            LineType = 2;
            HasCircle = false;
            Roundness = Error = 0;
            if (!p.InspectFlag)
                return;
            Fit.Line(pts, out LineType, out A, out B);
            HasCircle = Fit.Circle(pts, out Cx, out Cy, out R);
            if (HasCircle)
            {
                List<double> radii = pts.Select(q => (double)Scan.Dist(q, new PointF(Cx, Cy))).ToList();
                Roundness = (float)(radii.Max() - radii.Min());
                Error = (float)Math.Sqrt(radii.Average(d => (d - R) * (d - R)));
            }
        }
    }
}
