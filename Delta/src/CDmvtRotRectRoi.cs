/*
 * Describes a rotated rectangular region of interest by its centre, half width, half height and
 * angle, all passed to SetRoi together. Each write-only property setter replaces one value, reuses
 * the stored fields for the rest, and raises a change notification after SetRoi returns.
 * CornerCoordinate forwards to GetFourCorner on every read. GetObjectData writes the five fields
 * and DrawValue.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtRotRectRoi : CDmvtRoi
    {
        #region Property
        private int mCx = new int();
        private int mCy = new int();
        private int mHalf_width = new int();
        private int mHalf_height = new int();
        private float mAngle = new float();
        /// <summary>
        /// If SetRoi throws, the notification is skipped and the other fields are simply passed on
        /// as they were.
        /// </summary>
        public int X { set { this.SetRoi(value, mCy, mHalf_width, mHalf_height, mAngle); OnPropertyChanged("X"); } }
        public int Y { set { this.SetRoi(mCx, value, mHalf_width, mHalf_height, mAngle); OnPropertyChanged("Y"); } }
        public int HalfWidth { set { this.SetRoi(mCx, mCy, value, mHalf_height, mAngle); OnPropertyChanged("HalfWidth"); } }
        public int HalfHeight { set { this.SetRoi(mCx, mCy, mHalf_width, value, mAngle); OnPropertyChanged("HalfHeight"); } }
        public float Angle { set { this.SetRoi(mCx, mCy, mHalf_width, mHalf_height, value); OnPropertyChanged("Angle"); } }
        public PointF[] CornerCoordinate
        {
            get
            {
                return GetFourCorner();
            }
        }
        #endregion

        public CDmvtRotRectRoi(int cx, int cy, int half_width, int half_height, float angle)
        {
            try
            {
                this.SetRoi(cx, cy, half_width, half_height, angle);
            }
            catch (Exception)
            {
                // Base resources are released before rethrowing, because no reference to the
                // failed object reaches the caller.
                base.Dispose(true);
                throw;
            }
        }
        public CDmvtRotRectRoi()
        {
            try
            {
                // Default: centre (5, 5), half width 1, half height 1, angle 0.
                this.SetRoi(5, 5, 1, 1, 0.0F);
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
                info.AddValue("X", this.mCx);
                info.AddValue("Y", this.mCy);
                info.AddValue("Angle", this.mAngle);
                // The keys "Width" and "Height" hold mHalf_width and mHalf_height, so the values
                // read back under these keys are the half sizes.
                info.AddValue("Width", this.mHalf_width);
                info.AddValue("Height", this.mHalf_height);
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
                    // Placed in finally, so base disposal happens even if managed cleanup throws.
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
