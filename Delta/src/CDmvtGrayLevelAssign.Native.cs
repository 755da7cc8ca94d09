/*
 * Runs the gray-level assignment on an image and copies its native results into managed objects.
 * Execute builds a new native output block from the fields and passes it to FilterProcess as the
 * filter's param. CloneOutput then reads that block one element at a time.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Delta
{
    public partial class CDmvtGrayLevelAssign
    {
        /// <summary>
        /// Finds the regions of the gray band inside the search regions, recolouring them when
        /// Replace; the output of the last run replaces the one before.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage img)
        {
            Release();
            mOutput = Module1.dmvtGrayLevelAssignCreateOutput(mGrayLower, mGrayUpper, mCheckArea ? 1 : 0, mAreaLower, mAreaUpper, mReplace ? 1 : 0, mNewGrayValue);
            // If the create call returned null, FilterProcess returns false.
            return FilterProcess(img, GetLocateSource(), mOutput);
        }

        public unsafe List<CDmvtGrayLevelAssignOutput> CloneOutput()
        {
            // Stays null when no element is read, for example when the count is 0, so callers get
            // null rather than an empty list.
            List<CDmvtGrayLevelAssignOutput> list = null;
            int len = Module1.dmvtGrayLevelAssignOutputGetNum(mOutput);
            for (int i = 0; i < len; i++)
            {
                float x = 0.0f, y = 0.0f;
                int bx = 0, by = 0, bw = 0, bh = 0, area = 0;
                // Elements whose getter fails are skipped, so list positions can differ from
                // native indices.
                if (1 == Module1.dmvtGrayLevelAssignOutputGetElem(mOutput, i, ref x, ref y, ref bx, ref by, ref bw, ref bh, ref area))
                {
                    if (null == list)
                    {
                        list = new List<CDmvtGrayLevelAssignOutput>();
                    }
                    list.Add(new CDmvtGrayLevelAssignOutput(x, y, bx, by, bw, bh, area));
                }
            }
            return list;
        }
    }
}
