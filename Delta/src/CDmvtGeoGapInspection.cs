/*
 * Records the result of a gap check: a distance, a start and an end index, and a gap flag. Any
 * code can read these, but only code in the assembly can set them. The setters for distance and
 * indices ignore negative values and keep the previous ones.
 */
using System;
using System.Runtime.InteropServices;

namespace Delta
{
    /// <summary>
    /// CDmvtGapInspection算法的处理结果类
    /// </summary>
    [Serializable]
    public class CDmvtGapInspectionResult
    {
        private bool mGap;
        private float mDistance;
        private int mStartIdx;
        private int mEndIdx;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtGapInspectionResult(float distance, int start, int end, [MarshalAs(UnmanagedType.U1)] bool gap)
        {
            // Direct assignment here bypasses the non-negative checks, so negative arguments are
            // stored.
            mGap = gap;
            mEndIdx = end;
            mStartIdx = start;
            mDistance = distance;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtGapInspectionResult()
        {
            mGap = false;
            mEndIdx = 0;
            mStartIdx = 0;
            mDistance = 0.0f;
        }

        public bool Gap
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mGap; }
            // Gap has no range rule; any value is stored.
            [param: MarshalAs(UnmanagedType.U1)]
            internal set { mGap = value; }
        }
        public float Distance
        {
            get { return mDistance; }
            internal set
            {
                if (0 <= value) mDistance = value;
            }
        }
        public int StartIdx
        {
            get { return mStartIdx;}
            internal set
            {
                if (0 <= value) mStartIdx = value;
            }
        }
        public int EndIdx
        {
            get { return mEndIdx; }
            internal set
            {
                // No check ties EndIdx to StartIdx; only the sign is tested.
                if (0 <= value) mEndIdx = value;
            }
        }
    }

    public class CDmvtGeoGapInspection
    {
    }
}
