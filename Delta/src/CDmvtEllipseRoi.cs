/*
 * Describes an elliptical region of interest by its centre, half long axis, half short axis and
 * rotation angle. The constructors and each write-only property hand all five values to SetRoi.
 * The setters reuse the stored fields for the values they do not change, then raise a change
 * notification. GetObjectData writes the five fields and DrawValue.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtEllipseRoi : CDmvtRoi
    {
        #region Property
        private int mCx = new int();
        private int mCy = new int();
        private int mLong = new int();
        private int mShort = new int();
        private float mAngle = new float();
        public int X { set { this.SetRoi(value, mCy, mLong, mShort, mAngle); OnPropertyChanged("X"); } }
        public int Y { set { this.SetRoi(mCx, value, mLong, mShort, mAngle); OnPropertyChanged("Y"); } }
        /// <summary>
        /// HalfLength supplies the value held in mLong, and HalfShort the one held in mShort.
        /// </summary>
        public int HalfLength { set { this.SetRoi(mCx, mCy, value, mShort, mAngle); OnPropertyChanged("HalfLength"); } }
        public int HalfShort { set { this.SetRoi(mCx, mCy, mLong, value, mAngle); OnPropertyChanged("HalfShort"); } }
        public float Angle { set { this.SetRoi(mCx, mCy, mLong, mShort, value); OnPropertyChanged("Angle"); } }
        #endregion

        public CDmvtEllipseRoi(int cx, int cy, int h_long, int h_short, float angle)
        {
            try
            {
                this.SetRoi(cx, cy, h_long, h_short, angle);
            }
            catch (Exception)
            {
                // Disposes the base part when SetRoi throws during construction, since no
                // reference escapes for the caller to dispose, then rethrows.
                base.Dispose(true);
                throw;
            }
        }
        public CDmvtEllipseRoi()
        {
            try
            {
                // Default ellipse: centre (5, 5), both half axes 1, angle 0.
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
                // The half axes are stored under "Long" and "Short", not under their property
                // names HalfLength and HalfShort.
                info.AddValue("Long", this.mLong);
                info.AddValue("Short", this.mShort);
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
                    // Placed in finally, so base cleanup still runs if the managed cleanup throws.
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
