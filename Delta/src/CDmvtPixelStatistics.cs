/*
 * Holds gray-level statistics results and runs a statistics pass over an image region. The
 * six-argument Execute builds a DIFFERENCE_SRC reference in the owned mTrans from alignment
 * inputs: x offset from dx, y offset from dy, angle from dtheta, and a reference center from cx/cy
 * or the search ROI center. It then delegates to the two-argument Execute. That overload sets the
 * transform, gets a mask and bounding box, checks for a non-empty search ROI list, and finally
 * calls the mask-based Execute. mOutput is cleared at the start of each Execute and copied out by
 * CloneOutput.
 */
namespace Delta {
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Value holder for one statistics result: average and standard deviation as floats, maximum
    /// and minimum as bytes in 0..255; the parameterless constructor zeroes all four.
    /// </summary>
    [Serializable]public class CDmvtPixelStatisticsOutput
    {
        private float mAvg;

        private float mStd;

        private byte mMaximum;

        private byte mMinimum;

        public CDmvtPixelStatisticsOutput(float avg, float std, byte max_val, byte min_val)
        {
            mAvg = avg;
            mStd = std;
            mMaximum = max_val;
            mMinimum = min_val;
        }

        public CDmvtPixelStatisticsOutput()
        {
            mAvg = 0.0F;
            mStd = 0.0F;
            mMaximum = 0;
            mMinimum = 0;
        }

        public byte Minimum { get => mMinimum; set => mMinimum = value; }

        public byte Maximum { get => mMaximum; set => mMaximum = value; }

        public float Average { get => mAvg; set => mAvg = value; }

        public float StandardDeviation { get => mStd; set => mStd = value; }
    }

    [Serializable]public partial class CDmvtPixelStatistics : CDmvtAlgoBase
    {
        /// <summary>
        /// Native bounding-box pointer, not serialized; RELEASE_OBJECTS passes it to
        /// Module1.dmvtBBoxFree and nulls it.
        /// </summary>
        [NonSerialized]unsafe private void* mBbox;

        /// <summary>
        /// Transform owned and reused by this instance; marked non-serialized, so both constructors
        /// create a fresh one.
        /// </summary>
        [NonSerialized]private CDmvtRigidTrans mTrans;

        private List<CDmvtPixelStatisticsOutput> mOutput;

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Execute(CDmvtImage img, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            // Clearing first means a run that fails below leaves no results from an earlier call.
            if (mOutput != null && mOutput.Count > 0)
            {
                mOutput.Clear();
            }

            // cx and cy are optional; every other argument is required, and mTrans is null after
            // disposal, so a disposed instance returns false here.
            if (dx != null && dy != null && img != null && mTrans != null && dtheta != null)
            {
                float roi_ref_x = 0.0F, roi_ref_y = 0.0F;

                // The search ROI center is the default reference; cx and cy each override one
                // coordinate. For example, with cx in DIFFERENCE_SRC mode and cy null, x comes
                // from cx's ROI center and y stays at the search ROI's y.
                GetSearchROICenter(ref roi_ref_x, ref roi_ref_y);

                if (cx != null)
                {
                    if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    {
                        cx.GetRoiCenter(out roi_ref_x, out float _);
                    }
                    else
                    {
                        cx.GetRotateCenter(out roi_ref_x, out float _);
                    }
                }

                if (cy != null)
                {
                    if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    {
                        cy.GetRoiCenter(out float _, out roi_ref_y);
                    }
                    else
                    {
                        cy.GetRotateCenter(out float _, out roi_ref_y);
                    }
                }

                float x_align = 0.0F, y_align = 0.0F, theta_align = 0.0F;
                // The same out variables are reused for each call; only x from dx, y from dy and
                // the angle from dtheta are kept.
                dx.GetOffset(out x_align, out y_align, out theta_align);

                float x_offset = x_align;

                dy.GetOffset(out x_align, out y_align, out theta_align);

                float y_offset = y_align;

                dtheta.GetOffset(out x_align, out y_align, out theta_align);

                mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, x_offset, y_offset, theta_align, roi_ref_x, roi_ref_y);

                // mTrans is passed as in_trans, so the overload calls SetRigidTrans with the same
                // object for both arguments.
                return Execute(img, mTrans);
            }

            return false;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Execute(CDmvtImage img, CDmvtRigidTrans in_trans)
        {
            int bbox_x = 0, bbox_y = 0, bbox_w = 0, bbox_h = 0;

            if (mOutput != null && mOutput.Count > 0)
            {
                mOutput.Clear();
            }

            if (img != null)
            {
                if (mTrans != null)
                {
                    if (in_trans != null)
                    {
                        // A failing SetRigidTrans returns before any mask or bounding-box work.
                        if (!this.SetRigidTrans(in_trans, mTrans))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // With no transform given, the reference is SAME_SRC with all offsets and
                        // centers zero.
                        mTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F);
                    }

                    // The mask is requested before the bounding-box check; a null mask is only
                    // acted on further down.
                    var mask = this.GetMaskHandle(img, mTrans);

                    bool result;

                    if (this.GetBBox(mTrans, ref bbox_x, ref bbox_y, ref bbox_w, ref bbox_h))
                    {
                        // Coordinates are cast to short, so they must fit in -32768..32767.
                        result = this.SetBBox((short)bbox_x, (short)bbox_y, (short)bbox_w, (short)bbox_h);
                    }
                    else
                    {
                        result = false;
                    }

                    List<CDmvtRoi> roi_list = null;

                    // The search ROI list is fetched only when both the mask and the bounding box
                    // succeeded.
                    if (mask != null && result)
                    {
                        roi_list = this.GetSearchRoiHandle();
                    }
                    else
                    {
                        result = false;
                    }

                    if (roi_list != null && result)
                    {
                        // An empty ROI list yields false without running the mask-based pass.
                        if (roi_list.Count > 0)
                        {
                            // The mask-based overload decides the final result.
                            result = Execute(img, mask);
                        }
                        else
                        {
                            result = false;
                        }
                    }

                    // When roi_list is null this returns the result computed above.
                    return result;
                }
            }

            return false;
        }

        /// <summary>
        /// If setup throws, the finally block disposes the base so a half-built object holds
        /// nothing.
        /// </summary>
        unsafe public CDmvtPixelStatistics() : base()
        {
            bool bIsSuccessful = false;

            try
            {
                this.mBbox = null;

                mTrans = new CDmvtRigidTrans();
                mOutput = new List<CDmvtPixelStatisticsOutput>();

                bIsSuccessful = true;
            }
            finally
            {
                if (!bIsSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Deserialization restores only the base algorithm data; the transform and output list
        /// start fresh.
        /// </summary>
        unsafe protected CDmvtPixelStatistics(SerializationInfo info, StreamingContext context) : base()
        {
            bool bIsSuccessful = false;

            try
            {
                mBbox = null;

                mTrans = new CDmvtRigidTrans();
                mOutput = new List<CDmvtPixelStatisticsOutput>();

                DeSerializeAlgoBaseData(info, context);

                bIsSuccessful = true;
            }
            finally
            {
                if (!bIsSuccessful)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Only base algorithm data is written; outputs and the transform are not persisted.
        /// </summary>
        override public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            this.SerializeAlgoBaseData(info, context);
        }

        /// <summary>
        /// Copies each entry into a new output object, so callers cannot change the stored results.
        /// Returns null, not an empty list, when there are no results or after disposal.
        /// </summary>
        public List<CDmvtPixelStatisticsOutput> CloneOutput()
        {
            if (mOutput != null)
            {
                if (mOutput.Count > 0)
                {
                    var result = new List<CDmvtPixelStatisticsOutput>();
                    for (int i = 0; i < mOutput.Count; i++)
                    {
                        result.Add(new CDmvtPixelStatisticsOutput(mOutput[i].Average, mOutput[i].StandardDeviation, mOutput[i].Maximum, mOutput[i].Minimum));
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Nulling every field makes later Execute calls fail their mTrans null checks and return
        /// false. Execute checks mOutput for null before clearing it.
        /// </summary>
        unsafe private void RELEASE_OBJECTS()
        {
            if (mBbox != null)
            {
                Module1.dmvtBBoxFree(mBbox);
            }

            mBbox = null;

            mTrans?.Dispose();
            mTrans = null;

            (mOutput as IDisposable)?.Dispose();
            mOutput = null;
        }

        #region Standard IDisposable Pattern

        /// <summary>
        /// On an explicit Dispose, owned objects are released first and the base is disposed even
        /// if releasing throws; the false path only reaches the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        override protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // disposing is true for an explicit Dispose. Owned objects are released only then, and the
            // base is disposed even if releasing throws.
            if (disposing)
            {
                try
                {
                    RELEASE_OBJECTS();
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

        #endregion Standard IDisposable Pattern
    }
}
