namespace Delta {
    using System.Runtime.InteropServices;

    public partial class CDmvtPixelStatistics
    {
        /// <summary>
        /// The native box is made on first use; the constructors leave it null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool SetBBox(short x, short y, short w, short h)
        {
            if (mBbox == null)
            {
                mBbox = Module1.dmvtBBoxCreate();
            }

            return Module1.dmvtBBoxSet(mBbox, x, y, w, h) == 1;
        }

        /// <summary>
        /// Adds the mean, standard deviation, maximum and minimum of the gray pixels of img inside
        /// the box where mask is not 0 to the output list. False when there are none.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool Execute(CDmvtImage img, CDmvtImage mask)
        {
            float avg = 0.0F, std = 0.0F;
            byte max_val = 0, min_val = 0;

            if (Module1.dmvtRunPixelStatistics(img.GetHandle(), mask.GetHandle(), mBbox, &avg, &std, &max_val, &min_val) != 1)
            {
                return false;
            }

            mOutput.Add(new CDmvtPixelStatisticsOutput(avg, std, max_val, min_val));
            return true;
        }
    }
}
