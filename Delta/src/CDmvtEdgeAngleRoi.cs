/*
 * Describes an edge-angle region of interest by its left, top, right and bottom bounds, a length
 * and a horizontal scan direction, all of which reach SetRoi together. Each write-only property
 * setter replaces one value, re-sends the other five from the stored fields, and then raises its
 * change notification. CornerCoordinate exposes the four corners through GetFourCorner.
 * GetObjectData writes the six fields and DrawValue for serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtEdgeAngleRoi : CDmvtRoi
    {
        #region Property
        private int mTop = new int();
        private int mLeft = new int();
        private int mRight = new int();
        private int mBottom = new int();
        private int mLength = new int();
        private int mHoriz_scan_dir = new int();
        /// <summary>
        /// If SetRoi throws, the property change notification is skipped.
        /// </summary>
        public int Left { set { this.SetRoi(value, mTop, mRight, mBottom, mLength, mHoriz_scan_dir); OnPropertyChanged("Left"); } }
        public int Top { set { this.SetRoi(mLeft, value, mRight, mBottom, mLength, mHoriz_scan_dir); OnPropertyChanged("Top"); } }
        public int Right { set { this.SetRoi(mLeft, mTop, value, mBottom, mLength, mHoriz_scan_dir); OnPropertyChanged("Right"); } }
        public int Bottom { set { this.SetRoi(mLeft, mTop, mRight, value, mLength, mHoriz_scan_dir); OnPropertyChanged("Bottom"); } }
        public int Length { set { this.SetRoi(mLeft, mTop, mRight, mBottom, value, mHoriz_scan_dir); OnPropertyChanged("Length"); } }
        public int ScanDirection { set { this.SetRoi(mLeft, mTop, mRight, mBottom, mLength, value); OnPropertyChanged("ScanDirection"); } }
        public PointF[] CornerCoordinate
        {
            get 
            {
               // Nothing is cached here; every read calls GetFourCorner again.
               return GetFourCorner();
            }
        }
        #endregion

        public CDmvtEdgeAngleRoi(int left, int top, int right, int bottom, int L, int horiz_scan_dir)
        {
            try
            {
                this.SetRoi(left, top, right, bottom, L, horiz_scan_dir);
            }
            catch (Exception)
            {
                // Base resources are released before rethrowing, because the caller gets no
                // reference to dispose when a constructor throws.
                base.Dispose(true);
                throw;
            }
        }
        public CDmvtEdgeAngleRoi()
        {
            try
            {
                // Default: left 5, top 5, right 10, bottom 10, length 1, scan direction 0.
                this.SetRoi(5, 5, 10, 10, 1, 0);
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                // Top is written before Left although SetRoi takes Left first; values are read
                // back by key, so this order has no effect.
                info.AddValue("Top", this.mTop);
                info.AddValue("Left", this.mLeft);
                info.AddValue("Right", this.mRight);
                info.AddValue("Bottom", this.mBottom);
                info.AddValue("Length", this.mLength);
                // The scan direction is stored under the shorter key "ScanDir", unlike its
                // property name ScanDirection.
                info.AddValue("ScanDir", this.mHoriz_scan_dir);
                info.AddValue("DrawValue", this.DrawValue);
            }
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                try
                {
                    this.DisposeManagedResource();
                }
                finally
                {
                    // Runs in finally so the base class is disposed even if DisposeManagedResource
                    // throws.
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }

        private void DisposeManagedResource()
        {
        }
        #endregion
    }
}
