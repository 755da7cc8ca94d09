/*
 * Describes an axis-aligned rectangular region of interest by its left-top corner, width and
 * height, all sent to SetRoi together. Every write-only property setter replaces one value,
 * re-sends the other three from the stored fields, and then raises its change notification.
 * CornerCoordinate reads the four corners from GetFourCorner. GetObjectData writes the fields and
 * DrawValue.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtRectRoi : CDmvtRoi
    {
        #region Property

        /// <summary>
        /// mLTx and mLTy hold the left-top corner that the X and Y properties set.
        /// </summary>
        private int mLTx = new int();
        private int mLTy = new int();
        private int mWidth = new int();
        private int mHeight = new int();
        /// <summary>
        /// The notification is raised only after SetRoi returns, so a SetRoi call that throws
        /// produces none.
        /// </summary>
        public int X { set { this.SetRoi(value, mLTy, mWidth, mHeight); OnPropertyChanged("X");} }
        public int Y { set { this.SetRoi(mLTx, value, mWidth, mHeight); OnPropertyChanged("Y"); } }
        public int W { set { this.SetRoi(mLTx, mLTy, value, mHeight); OnPropertyChanged("W"); } }
        public int H { set { this.SetRoi(mLTx, mLTy, mWidth, value); OnPropertyChanged("H"); } }
        public PointF[] CornerCoordinate
        {
            get
            {
                return GetFourCorner();
            }
        }
        #endregion
        public CDmvtRectRoi(int x, int y, int w, int h)
        {
            try
            {
                this.SetRoi(x, y, w, h);
            }
            catch (Exception)
            {
                // Releases base resources before rethrowing, because a failed constructor leaves
                // the caller nothing to dispose.
                base.Dispose(true);
                throw;
            }
        }
        public CDmvtRectRoi()
        {
            try
            {
                // Default rectangle: corner (1, 1), width 1, height 1.
                this.SetRoi(1, 1, 1, 1);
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
                info.AddValue("X", this.mLTx);
                info.AddValue("Y", this.mLTy);
                info.AddValue("Width", this.mWidth);
                info.AddValue("Height", this.mHeight);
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
                    // Reached in finally, so the base is disposed even when managed cleanup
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
