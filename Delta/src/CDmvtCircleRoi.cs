/*
 * Describes a circular region of interest by its centre and radius. The constructors and each
 * write-only property go through SetRoi, and the setters take the two untouched values from the
 * stored fields. GetObjectData writes those three fields and DrawValue under keys that match the
 * property names.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtCircleRoi : CDmvtRoi
    {
        #region Property
        private int mCx = new int();
        private int mCy = new int();
        private int mRadius = new int();
        /// <summary>
        /// OnPropertyChanged follows SetRoi, so a SetRoi call that throws leaves no change
        /// notification.
        /// </summary>
        public int X { set { this.SetRoi(value, mCy, mRadius); OnPropertyChanged("X"); } }
        public int Y { set { this.SetRoi(mCx, value, mRadius); OnPropertyChanged("Y"); } }
        public int Radius { set { this.SetRoi(mCx, mCy, value); OnPropertyChanged("Radius"); } }
        #endregion
        public CDmvtCircleRoi(int x, int y, int r)
        {
            try
            {
                this.SetRoi(x, y, r);
            }
            catch (Exception)
            {
                // Releases base resources when SetRoi fails, since no reference to the half-built
                // object reaches the caller, then rethrows the exception unchanged.
                base.Dispose(true);
                throw;
            }
        }
        public CDmvtCircleRoi()
        {
            try
            {
                // Default circle: centre (5, 5), radius 1.
                this.SetRoi(5, 5, 1);
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // With a null info nothing is written and no exception is raised.
            if (info != null)
            {
                info.AddValue("X", this.mCx);
                info.AddValue("Y", this.mCy);
                info.AddValue("Radius", this.mRadius);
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
