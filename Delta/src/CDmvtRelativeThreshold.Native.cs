namespace Delta {
    public partial class CDmvtRelativeThreshold
    {
        /// <summary>
        /// Takes the profile of the gray pixels inside the search regions placed by in_trans (no
        /// move when null), and from it GrayLower and GrayUpper, where the cumulative count passes
        /// ProfileLower per cent and 100 - ProfileUpper per cent, and RecommendThreshold between
        /// them at ThresholdRatio. On failure they stay 0, 255 and 0.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            int x = 0, y = 0, w = 0, h = 0;
            byte lower = 0, upper = 255, threshold = 0;

            GrayLower = 0;
            GrayUpper = 255;
            RecommendThreshold = 0;

            if (gray == null || mTrans == null || mProfile == null)
                return false;
            if (in_trans == null)
                mTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F);
            else if (!SetRigidTrans(in_trans, mTrans))
                return false;

            CDmvtImage mask = GetMaskHandle(gray, mTrans);
            if (mask == null || !GetBBox(mTrans, ref x, ref y, ref w, ref h))
                return false;
            if (mBbox == null)
                mBbox = Module1.dmvtBBoxCreate();

            fixed (uint* profile = mProfile)
            {
                if (Module1.dmvtBBoxSet(mBbox, x, y, w, h) != 1 ||
                    Module1.dmvtRunRelativeThreshold(gray.GetHandle(), mask.GetHandle(), mBbox, mTailLower, mTailUpper, mThresholdRatio, profile, ref lower, ref upper, ref threshold) != 1)
                    return false;
            }

            GrayLower = lower;
            GrayUpper = upper;
            RecommendThreshold = threshold;
            return true;
        }
    }
}
