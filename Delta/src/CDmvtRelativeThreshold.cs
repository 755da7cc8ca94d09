/*
 * Holds the settings and results of a threshold taken from a 256-bin gray-level profile. The
 * settings are lower and upper tail percentages (default 5 each) and a threshold ratio (0.1 to
 * 1.0). The results are gray bounds and a recommended threshold. Only the two tails and the ratio
 * are serialized, under the keys ProfileLower, ProfileUpper and ThresholdRatio. The result values
 * have internal setters and are reset by the six-argument Execute. That method builds a
 * DIFFERENCE_SRC transform in mTrans from alignment inputs and delegates to Execute(gray, mTrans).
 */
namespace Delta {
    using System;
    using System.Runtime.Serialization;

    [Serializable]public partial class CDmvtRelativeThreshold : CDmvtAlgoBase
    {
        [NonSerialized]unsafe private void* mBbox;

        [NonSerialized]private CDmvtRigidTrans mTrans;

        /// <summary>
        /// The tail fields are exposed and serialized under the Profile names: mTailLower as
        /// ProfileLower and mTailUpper as ProfileUpper.
        /// </summary>
        private double mTailLower;

        private double mTailUpper;

        private double mThresholdRatio;

        /// <summary>
        /// Histogram with one entry per byte gray level (256), allocated in Initialize;
        /// GetObjectData does not write it.
        /// </summary>
        private uint[] mProfile;

        private byte mGrayLower;

        private byte mGrayUpper;

        private byte mRecommendThreshold;

        /// <summary>
        /// Defaults shared by both constructors, applied before any deserialized overrides.
        /// </summary>
        unsafe private void Initialize()
        {
            mBbox = null;
            mTrans = new CDmvtRigidTrans();
            mProfile = new uint[256];
            mGrayLower = 0;
            mGrayUpper = 255;
            mTailLower = 5.0;
            mTailUpper = 5.0;
            mThresholdRatio = 0.1;
            mRecommendThreshold = 0;
        }

        public CDmvtRelativeThreshold() : base()
        {
            bool bIsSuccessful = false;

            try
            {
                Initialize();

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

        protected CDmvtRelativeThreshold(SerializationInfo info, StreamingContext context) : base()
        {
            bool bIsSuccessful = false;

            try
            {
                // The key list is taken before the defaults are set, so each IndexOf check below
                // decides whether a stored value replaces a default.
                var serialize_info_list = CloneSerializeInfo(info);
                Initialize();

                if (serialize_info_list == null)
                {
                    bIsSuccessful = true;
                    return;
                }

                if (serialize_info_list.IndexOf("ProfileUpper") > -1)
                {
                    // Assigned straight to the fields, skipping the setters' range checks and
                    // notifications, so stored values load as they are.
                    mTailUpper = (double)info.GetValue("ProfileUpper", this.mTailUpper.GetType());
                }

                if (serialize_info_list.IndexOf("ProfileLower") > -1)
                {
                    mTailLower = (double)info.GetValue("ProfileLower", this.mTailLower.GetType());
                }

                if (serialize_info_list.IndexOf("ThresholdRatio") > -1)
                {
                    mThresholdRatio = (double)info.GetValue("ThresholdRatio", this.mThresholdRatio.GetType());
                }

                // Reached only when a key list exists; with a null list, the base data is not
                // read.
                DeSerializeAlgoBaseData(info, context);

                var disposeObject = serialize_info_list as IDisposable;
                if (disposeObject == null)
                {
                    bIsSuccessful = true;
                    return;
                }

                disposeObject.Dispose();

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

        override public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("ProfileUpper", mTailUpper);
                info.AddValue("ProfileLower", mTailLower);
                info.AddValue("ThresholdRatio", mThresholdRatio);

                SerializeAlgoBaseData(info, context);
            }
        }

        public double ProfileLower
        {
            get => this.mTailLower;

            set
            {
                // Accepts only 0..100, and the two tails together may not exceed 100. Example:
                // with the upper tail at 5, 96 is rejected silently (sum 101) and 95 is accepted.
                if (value >= 0.0 && value <= 100.0 && mTailUpper + value <= 100.0)
                {
                    mTailLower = value;
                    OnPropertyChanged("ProfileLower");
                }
            }
        }

        public double ProfileUpper
        {
            get => this.mTailUpper;

            set
            {
                if (value >= 0.0 && value <= 100.0 && mTailLower + value <= 100.0)
                {
                    mTailUpper = value;
                    OnPropertyChanged("ProfileUpper");
                }
            }
        }

        public double ThresholdRatio
        {
            get => this.mThresholdRatio;

            set
            {
                // Values outside 0.1..1.0 are ignored without error; for example, setting 0.05
                // keeps the previous ratio.
                if (value >= 0.1 && value <= 1.0)
                {
                    mThresholdRatio = value;
                    OnPropertyChanged("ThresholdRatio");
                }
            }
        }

        public byte GrayLower
        {
            get => this.mGrayLower;

            // Clamps so the lower bound never exceeds the upper. Example: with the upper bound at
            // 200, setting 250 stores 200.
            internal set
            {
                byte gray_upper = mGrayUpper;

                if (value < gray_upper)
                {
                    mGrayLower = value;
                }
                else
                {
                    mGrayLower = gray_upper;
                }

                OnPropertyChanged("GrayLower");
            }
        }

        public byte GrayUpper
        {
            get => this.mGrayUpper;

            // Clamps so the upper bound never falls below the lower. Example: with the lower bound
            // at 50, setting 30 stores 50.
            internal set
            {
                byte gray_lower = mGrayLower;

                if (value > gray_lower)
                {
                    mGrayUpper = value;
                }
                else
                {
                    mGrayUpper = gray_lower;
                }

                OnPropertyChanged("GrayUpper");
            }
        }

        public byte RecommendThreshold
        { get => mRecommendThreshold; internal set { mRecommendThreshold = value; OnPropertyChanged("RecommendThreshold"); } }

        /// <summary>
        /// Copies element by element, so callers cannot change the stored profile. Returns null
        /// after disposal.
        /// </summary>
        public uint[] CloneProfile()
        {
            uint[] clone_profile = null;

            if (mProfile != null)
            {
                int len = mProfile.Length;

                clone_profile = new uint[len];

                if (clone_profile != null)
                {
                    for (int i = 0; i < len; i++)
                    {
                        clone_profile[i] = mProfile[i];
                    }
                }
            }
            return clone_profile;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            // The results are reset before the argument checks, so a run that fails reports bounds
            // 0..255 and threshold 0. Each reset raises a change notification.
            GrayLower = 0;
            GrayUpper = 255;

            RecommendThreshold = 0;

            // cx and cy are optional. mTrans and mProfile are null after disposal, so a disposed
            // instance returns false.
            if (dx != null && dy != null && gray != null && mTrans != null && dtheta != null && mProfile != null)
            {
                float ref_x = 0.0F, ref_y = 0.0F;
                float x_align, y_align, theta_align;

                // The search ROI center is the default reference; cx and cy each replace one
                // coordinate, taken from their ROI center in DIFFERENCE_SRC mode and otherwise
                // from their rotate center.
                GetSearchROICenter(ref ref_x, ref ref_y);

                if (cx != null)
                {
                    if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    {
                        cx.GetRoiCenter(out ref_x, out float _);
                    }
                    else
                    {
                        cx.GetRotateCenter(out ref_x, out float _);
                    }
                }

                if (cy != null)
                {
                    if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    {
                        cy.GetRoiCenter(out float _, out ref_y);
                    }
                    else
                    {
                        cy.GetRotateCenter(out float _, out ref_y);
                    }
                }

                // The shared out variables are overwritten by each call; only x from dx, y from dy
                // and the angle from dtheta are kept.
                dx.GetOffset(out x_align, out y_align, out theta_align);
                float x_offset = x_align;
                dy.GetOffset(out x_align, out y_align, out theta_align);
                float y_offset = y_align;
                dtheta.GetOffset(out x_align, out y_align, out theta_align);

                mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, x_offset, y_offset, theta_align, ref_x, ref_y);
                return this.Execute(gray, mTrans);
            }

            return false;
        }

        /// <summary>
        /// Frees the native box, disposes the transform and drops the profile, nulling each one so
        /// later Execute calls fail their null checks.
        /// </summary>
        unsafe private void RELEASE_OBJECTS()
        {
            if (mBbox != null)
            {
                Module1.dmvtBBoxFree(mBbox);
                mBbox = null;
            }

            if (mTrans != null)
            {
                mTrans.Dispose();
                mTrans = null;
            }

            if (mProfile != null)
            {
                mProfile = null;
            }
        }

        #region Standard IDisposable Pattern

        /// <summary>
        /// On an explicit Dispose, owned objects are released and the base is still disposed if
        /// releasing throws; the false path only reaches the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        override protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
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
