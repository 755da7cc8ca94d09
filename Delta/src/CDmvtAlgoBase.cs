using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    /// <summary>
    /// Base of the vision algorithms. Keeps the search regions and the gray masks drawn from them:
    /// the register mask that PrepareExecute draws with no move, and the mask that GetMaskHandle
    /// draws under a rigid move. Both masks are owned here and thrown away when the regions change.
    /// </summary>
    [Serializable]
    public class CDmvtAlgoBase : ISerializable, INotifyPropertyChanged, IDisposable
    {
        [NonSerialized]
        private List<CDmvtRoi> mSearchRoiList;

        [NonSerialized]
        private CDmvtImage mRegImageMask;

        [NonSerialized]
        private CDmvtImage mMaskImage;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The names of the entries in info, so that a reader can skip the ones that are missing.
        /// </summary>
        internal List<string> CloneSerializeInfo(SerializationInfo info)
        {
            if (info == null)
                return null;
            List<string> names = new List<string>();
            foreach (SerializationEntry entry in info)
                names.Add(entry.Name);
            return names;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializeAlgoBaseData(info, context);
        }

        /// <summary>
        /// Stores each search region under "Search_ROI_&lt;index&gt;" after their count.
        /// </summary>
        internal void SerializeAlgoBaseData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                List<CDmvtRoi> rois = mSearchRoiList;
                info.AddValue("SearchRoiListCount", rois != null ? rois.Count : 0);
                for (int i = 0; rois != null && i < rois.Count; i++)
                    info.AddValue("Search_ROI_" + Convert.ToString(i), rois[i], rois[i].GetType());
            }
        }

        /// <summary>
        /// Adds the stored search regions to the current ones; missing entries are skipped.
        /// </summary>
        internal void DeSerializeAlgoBaseData(SerializationInfo info, StreamingContext context)
        {
            List<string> names = CloneSerializeInfo(info);
            if (names == null || names.IndexOf("SearchRoiListCount") < 0)
                return;
            int count = info.GetInt32("SearchRoiListCount");
            for (int i = 0; i < count; i++)
            {
                string key = "Search_ROI_" + Convert.ToString(i);
                if (names.IndexOf(key) > -1)
                    AddSearchROI(info.GetValue(key, typeof(CDmvtRoi)) as CDmvtRoi);
            }
        }

        /// <summary>
        /// The list takes roi over and disposes it when cleared. A null roi returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddSearchROI(CDmvtRoi roi)
        {
            ReleaseImage(ref mRegImageMask);
            if (roi == null)
                return false;
            if (mSearchRoiList == null)
                mSearchRoiList = new List<CDmvtRoi>();
            mSearchRoiList.Add(roi);
            return true;
        }

        public virtual void ClearSearchROI()
        {
            ReleaseImage(ref mRegImageMask);
            if (mSearchRoiList != null)
            {
                foreach (CDmvtRoi roi in mSearchRoiList)
                    roi?.Dispose();
            }
            mSearchRoiList = null;
        }

        /// <summary>
        /// Copies of the search regions, or null when there are none.
        /// </summary>
        public List<CDmvtRoi> CloneSearchROI()
        {
            return Clone(mSearchRoiList);
        }

        /// <summary>
        /// The list itself, or null; callers must not dispose it.
        /// </summary>
        internal List<CDmvtRoi> GetSearchRoiHandle()
        {
            return mSearchRoiList;
        }

        internal List<CDmvtRoi> Clone(List<CDmvtRoi> rois)
        {
            if (rois == null)
                return null;
            List<CDmvtRoi> copy = new List<CDmvtRoi>();
            foreach (CDmvtRoi roi in rois)
            {
                if (roi != null)
                    copy.Add(roi.Clone());
            }
            return copy;
        }

        /// <summary>
        /// Redraws mask from rois under trans (null for no move): 0 everywhere, then each region's
        /// DrawValue over its pixels, in list order.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool DrawMask(CDmvtImage mask, CDmvtRigidTrans trans, List<CDmvtRoi> rois)
        {
            if (mask == null || rois == null || mask.Width <= 0 || mask.Height <= 0)
                return false;
            int width = mask.Width, height = mask.Height;
            byte[] pixels = new byte[width * height];
            foreach (CDmvtRoi roi in rois)
                roi?.Draw(pixels, width, height, trans);
            return mask.FromRawData(width, height, width, pixels);
        }

        /// <summary>
        /// The mask of the search regions for img under trans. With no trans it is the register
        /// mask when that has img's size. The mask stays owned by this object.
        /// </summary>
        internal CDmvtImage GetMaskHandle(CDmvtImage img, CDmvtRigidTrans trans)
        {
            if (img == null || img.Width <= 0 || img.Height <= 0)
                return null;
            CDmvtImage reg = mRegImageMask;
            if (trans == null && reg != null && reg.Width == img.Width && reg.Height == img.Height)
                return reg;
            if (mMaskImage == null)
                mMaskImage = new CDmvtImage();
            if (mMaskImage.Width != img.Width || mMaskImage.Height != img.Height)
                mMaskImage.GenerateImage(img.Width, img.Height, CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY);
            return DrawMask(mMaskImage, trans, mSearchRoiList) ? mMaskImage : null;
        }

        /// <summary>
        /// The box around the pixels of all search regions under trans; false when they cover none.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool GetBBox(CDmvtRigidTrans trans, ref int x, ref int y, ref int w, ref int h)
        {
            int min_x = int.MaxValue, min_y = int.MaxValue, max_x = int.MinValue, max_y = int.MinValue;
            foreach (CDmvtRoi roi in mSearchRoiList ?? new List<CDmvtRoi>())
            {
                int rx, ry, rw, rh;
                if (roi != null && roi.GetBoundaryBox(trans, out rx, out ry, out rw, out rh))
                {
                    min_x = Math.Min(min_x, rx);
                    min_y = Math.Min(min_y, ry);
                    max_x = Math.Max(max_x, rx + rw - 1);
                    max_y = Math.Max(max_y, ry + rh - 1);
                }
            }
            if (max_x < min_x)
                return false;
            x = min_x;
            y = min_y;
            w = max_x - min_x + 1;
            h = max_y - min_y + 1;
            return true;
        }

        /// <summary>
        /// The centre of the box around the search regions, with no move.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool GetSearchROICenter(ref float x, ref float y)
        {
            int bx = 0, by = 0, bw = 0, bh = 0;
            if (!GetBBox(null, ref bx, ref by, ref bw, ref bh))
                return false;
            x = bx + (bw - 1) / 2.0f;
            y = by + (bh - 1) / 2.0f;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool SetRigidTrans(CDmvtRigidTrans src, CDmvtRigidTrans dst)
        {
            if (src == null || dst == null)
                return false;
            src.CopyTo(dst);
            return true;
        }

        /// <summary>
        /// Draws the register mask, w x h, from the search regions with no move.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PrepareExecute(int w, int h)
        {
            ReleaseImage(ref mRegImageMask);
            if (w <= 0 || h <= 0)
                return false;
            CDmvtImage mask = new CDmvtImage();
            if (mask.GenerateImage(w, h, CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY) && DrawMask(mask, null, mSearchRoiList))
            {
                mRegImageMask = mask;
                return true;
            }
            mask.Dispose();
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool RegisterImageIsReady()
        {
            return mRegImageMask != null;
        }

        /// <summary>
        /// True once PrepareExecute has drawn the register mask from at least one search region.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool PrepareExecuteIsReady()
        {
            return RegisterImageIsReady() && mSearchRoiList != null && mSearchRoiList.Count > 0;
        }

        /// <summary>
        /// A copy of the register mask that the caller owns, or null.
        /// </summary>
        public CDmvtImage CloneRegImageMask()
        {
            return mRegImageMask?.Clone();
        }

        private static void ReleaseImage(ref CDmvtImage img)
        {
            img?.Dispose();
            img = null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ClearSearchROI();
                ReleaseImage(ref mMaskImage);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
