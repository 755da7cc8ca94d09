/*
 * Holds per-segment root-mean-square results and pulls plain arrays out of a list of them. Each
 * CDmvtRootMeanSquare carries an RMS value, a start and an end index, and a defect flag. Its
 * setters ignore negative numbers, while its constructor stores arguments as given.
 * GetRootMeanSquare copies the RMS values in list order, and GetDefectPos gathers the index ranges
 * of flagged segments into two parallel arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Delta
{
    /// <summary>
    /// CDmvtRootMeanSquare算法的处理结果类
    /// </summary>
    [Serializable]
    public class CDmvtRootMeanSquare
    {
        private float mRms;
        private bool mDefect;
        private int mStartIdx;
        private int mEndIdx;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtRootMeanSquare(float rms, int start, int end, [MarshalAs(UnmanagedType.U1)] bool defect)
        {
            // Fields are assigned directly, so negative values bypass the setter checks.
            mRms = rms;
            mDefect = defect;
            mEndIdx = end;
            mStartIdx = start;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtRootMeanSquare()
        {
            mRms = 0.0f;
            mDefect = false;
            mEndIdx = 0;
            mStartIdx = 0;
        }

        public bool IsDefect
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mDefect; }
            [param: MarshalAs(UnmanagedType.U1)]
            internal set { mDefect = value; }
        }
        public float RMS
        {
            get { return mRms; }
            internal set
            {
                if (0 <= value) mRms = value;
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
                if (0 <= value) mEndIdx = value;
            }
        }
    }

    public class CDmvtGeoRMS
    {
        /// <summary>
        /// 获取均方根算法分析剖面数据的评估结果
        /// </summary>
        /// <param name="data">均方根算法分析结果</param>
        /// <returns>输出每段数据的RMS</returns>
        public static float[] GetRootMeanSquare(List<CDmvtRootMeanSquare> data)
        {
            float[] result = null; 
            // A null list yields null, and an empty list yields an empty array.
            if(null != data)
            {
                result = new float[data.Count];
                if(null != result)
                {
                    for(int i = 0; i < data.Count; ++i)
                    {
                        // A null element in the list throws NullReferenceException at this point.
                        result[i] = data[i].RMS;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取均方根算法分析剖面数据的缺陷点的位置
        /// </summary>
        /// <param name="data">均方根算法分析结果</param>
        /// <param name="start_idx">缺陷数据段 起始点位置序列</param>
        /// <param name="end_idx">缺陷数据段 结束点位置序列</param>
        /// <returns>是否存在缺陷数据</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool GetDefectPos(List<CDmvtRootMeanSquare> data, out int[] start_idx, out int[] end_idx)
        {
            bool result = false;

            // Both outputs start as null, so every path that does not fill them leaves them null.
            end_idx = null;
            start_idx = null;

            if(null != data)
            { 
                int det_num = 0;
                // The first pass counts flagged segments so that both arrays are sized exactly.
                // For four segments with the second and fourth flagged, det_num is 2.
                for(int i = 0; i < data.Count; ++i)
                {
                    if(data[i].IsDefect)
                    {
                        det_num++;
                    }
                }
                if(0 < det_num)
                {
                    start_idx = new int[det_num];
                    end_idx = new int[det_num];

                    int det_cnt = 0;
                    if(null != end_idx && null != start_idx)
                    { 
                        // The second pass writes flagged segments in list order. In the
                        // four-segment example, slot 0 gets the second segment's indices and slot
                        // 1 the fourth's.
                        for(int i = 0; i < data.Count; ++i)
                        {
                            if(data[i].IsDefect)
                            {
                                // Slot det_cnt pairs start_idx and end_idx for the same segment.
                                start_idx[det_cnt] = data[i].StartIdx;
                                end_idx[det_cnt] = data[i].EndIdx;
                                det_cnt++;
                            }
                        }
                        result = true;
                    }
                    else
                    {
                        if(null != end_idx)
                        {
                            end_idx = null;
                        }
                        if(null != start_idx)
                        {
                            start_idx = null;
                        }
                    }
                }
                else
                {
                    // With no flagged segment, or with a null list, the method returns false with
                    // both arrays null, so callers must check the result before indexing.
                    end_idx = null;
                    start_idx = null;
                }
            }
            return result;
        }
    }
}
