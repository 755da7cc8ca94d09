using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtCaliperTool
    {
        /// <summary>
        /// Reads what GetObjectData writes: the trained model when "ModelSize" is positive, then the
        /// search regions.
        /// </summary>
        protected CDmvtCaliperTool(SerializationInfo info, StreamingContext context)
        {
            bool constructed = false;
            try
            {
                List<string> names = CloneSerializeInfo(info);
                Initialize();
                if (names != null && names.IndexOf("ModelSize") > -1 && names.IndexOf("Model") > -1)
                {
                    ModelDeSerializing(info.GetInt32("ModelSize"), info.GetValue("Model", typeof(byte[])) as byte[]);
                }
                DeSerializeAlgoBaseData(info, context);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Dispose(true);
                }
            }
        }

        private unsafe int GetModelSerializingLen()
        {
            return Module1.dmvtCaliperToolModelGetSerializingLen(mModel);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ModelDeSerializing(int len, byte[] input)
        {
            if ((input == null) || (len <= 0) || (input.Length < len))
            {
                return false;
            }
            Module1.dmvtCaliperToolModelFree(mModel);
            fixed (byte* buf = input)
            {
                mModel = Module1.dmvtCaliperToolModelDeSerializing(len, (sbyte*)buf);
            }
            ModelIsValid = mModel != null;
            return mModel != null;
        }

        /// <summary>
        /// The first three search regions under trans (null for no move), each as its corner and
        /// the ends of the two sides from it; null unless they are rectangles.
        /// </summary>
        private float[] GetRegions(CDmvtRigidTrans trans)
        {
            List<CDmvtRoi> rois = GetSearchRoiHandle();
            float[] rects = new float[18];
            for (int i = 0; i < 3; i++)
            {
                PointF[] c = (rois != null && i < rois.Count) ? CDmvtEdgePosTracing.Corners(rois[i], trans) : null;
                if (c == null)
                {
                    return null;
                }
                for (int j = 0; j < 3; j++)
                {
                    rects[6 * i + 2 * j] = c[j].X;
                    rects[6 * i + 2 * j + 1] = c[j].Y;
                }
            }
            return rects;
        }

        /// <summary>
        /// Keeps the edge search of each of the three regions: across the rectangle, toward the
        /// middle of regions 1 and 2 for INWARD and away for OUTWARD, light to dark into a BLACK
        /// object. False when mask is null (no region on img) or a region finds no edge on img.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool Train(CDmvtImage img, CDmvtImage mask, DMVT_ALGO_CALIPER_TOOL_OBJECT_TYPE type, DMVT_ALGO_CALIPER_TOOL_SEARCH_DIR dir)
        {
            float[] rects = GetRegions(null);
            if (img == null || mask == null || rects == null)
            {
                return false;
            }
            fixed (float* p = rects)
            {
                mModel = Module1.dmvtCaliperToolTrain(img.GetHandle(), p, (en_DMVT_CALIPER_TOOL_OBJECT_TYPE)type, (en_DMVT_CALIPER_TOOL_SEARCH_DIR)dir);
            }
            ModelIsValid = mModel != null;
            return mModel != null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            return Execute(gray, CDmvtEdgePosTracing.Compose(cx, cy, dx, dy, dtheta));
        }

        /// <summary>
        /// Measures on gray with the regions placed by in_trans (null for no move); false before
        /// training or when an edge line is missing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            float[] rects = GetRegions(in_trans);
            if (gray == null || mModel == null || rects == null)
            {
                return false;
            }
            if (mOutput == null)
            {
                mOutput = Module1.dmvtCaliperToolOutputCreate();
            }
            if (mBaseLineInfo == null)
            {
                mBaseLineInfo = Module1.dmvtCaliperToolBaseLineCreate();
            }
            fixed (float* p = rects)
            {
                return 1 == Module1.dmvtRunCaliperTool(gray.GetHandle(), p, mModel, mOutput, mBaseLineInfo);
            }
        }

        private unsafe List<PointF> GetValidPoint(int region)
        {
            int count = Math.Max(0, Module1.dmvtCaliperToolOutputGetPoints(mOutput, region, null));
            float[] xy = new float[2 * count];
            fixed (float* p = xy)
            {
                Module1.dmvtCaliperToolOutputGetPoints(mOutput, region, p);
            }
            List<PointF> pts = new List<PointF>();
            for (int i = 0; i < count; i++)
            {
                pts.Add(new PointF(xy[2 * i], xy[2 * i + 1]));
            }
            return pts;
        }

        /// <summary>
        /// The measurement of the last run, or null when it failed.
        /// </summary>
        public unsafe CDmvtCaliperToolOutput GetOutput()
        {
            float[] v = new float[12];
            fixed (float* p = v)
            {
                if (1 != Module1.dmvtCaliperToolOutputGet(mOutput, p))
                {
                    return null;
                }
            }
            return new CDmvtCaliperToolOutput(v[0], v[1], v[2], v[3], new PointF(v[4], v[5]), new PointF(v[6], v[7]),
                new PointF(v[8], v[9]), new PointF(v[10], v[11]), GetValidPoint(0), GetValidPoint(1), GetValidPoint(2));
        }

        /// <summary>
        /// The base line of the last run, or null when it found none.
        /// </summary>
        public unsafe CDmvtBaseLineDetectionOutput GetBaseLineOutput()
        {
            float[] v = new float[5];
            fixed (float* p = v)
            {
                if (1 != Module1.dmvtCaliperToolBaseLineGet(mBaseLineInfo, p))
                {
                    return null;
                }
            }
            return new CDmvtBaseLineDetectionOutput(v[0], v[1], v[2], v[3], v[4], GetValidPoint(2));
        }
    }
}
