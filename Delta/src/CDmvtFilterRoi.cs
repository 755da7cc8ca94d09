using System;
using System.Runtime.InteropServices;

namespace Delta
{
    /// <summary>
    /// Base of the filters that change an image in place, on the pixels inside their search regions
    /// as the locate source places them.
    /// </summary>
    [Serializable]
    public class CDmvtFilterRoi : CDmvtFilterBase
    {
        [NonSerialized]
        private CDmvtRigidTrans mLocateSource = new CDmvtRigidTrans();

        [NonSerialized]
        private unsafe void* mBbox;

        /// <summary>
        /// The move that places the search regions on the image; no move unless set.
        /// </summary>
        protected CDmvtRigidTrans GetLocateSource()
        {
            return mLocateSource;
        }

        /// <summary>
        /// Copies trans into the locate source, for instance the move a locator found.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetLocateSource(CDmvtRigidTrans trans)
        {
            return SetRigidTrans(trans, mLocateSource);
        }

        /// <summary>
        /// Runs the filter whose native param block param is on img, in place, on the pixels of the
        /// search regions placed by locate_source; the rest of img stays. False when there is no
        /// image, param or region.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool FilterProcess(CDmvtImage img, CDmvtRigidTrans locate_source, void* param)
        {
            int x = 0, y = 0, w = 0, h = 0;
            if (img == null || param == null || !GetBBox(locate_source, ref x, ref y, ref w, ref h))
                return false;
            CDmvtImage mask = GetMaskHandle(img, locate_source);
            if (mask == null)
                return false;
            if (mBbox == null)
                mBbox = Module1.dmvtBBoxCreate();
            return 1 == Module1.dmvtBBoxSet(mBbox, x, y, w, h) &&
                1 == Module1.dmvtRunFilter(img.GetHandle(), mask.GetHandle(), mBbox, param);
        }

        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Module1.dmvtBBoxFree(mBbox);
                    mBbox = null;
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
