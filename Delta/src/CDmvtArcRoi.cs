/*
 * Describes an arc-shaped region of interest by its centre, inner and outer radius, and start and
 * end angle, and passes every change through SetRoi. Each write-only property setter sends all six
 * values to SetRoi with just one of them replaced, then raises a change notification. Both
 * constructors also go through SetRoi. GetObjectData writes the six stored fields plus DrawValue
 * under fixed keys.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtArcRoi : CDmvtRoi
    {
        #region Property
        private int mCx = new int();
        private int mCy = new int();
        private int mInner_radius = new int();
        private int mOuter_radius = new int();
        private float mEnd_angle = new float();
        private float mStart_angle = new float();
        /// <summary>
        /// The unchanged arguments are taken from the stored fields, so setting X alone re-sends
        /// the current Y, radii and angles. OnPropertyChanged runs only if SetRoi returns without
        /// throwing.
        /// </summary>
        public int X { set { this.SetRoi(value, mCy, mInner_radius, mOuter_radius, mStart_angle, mEnd_angle); OnPropertyChanged("X"); } }
        public int Y { set { this.SetRoi(mCx, value, mInner_radius, mOuter_radius, mStart_angle, mEnd_angle); OnPropertyChanged("Y"); } }
        public int InnerRadius { set { this.SetRoi(mCx, mCy, value, mOuter_radius, mStart_angle, mEnd_angle); OnPropertyChanged("InnerRadius"); } }
        public int OuterRadius { set { this.SetRoi(mCx, mCy, mInner_radius, value, mStart_angle, mEnd_angle); OnPropertyChanged("OuterRadius"); } }
        public float StartAngle { set { this.SetRoi(mCx, mCy, mInner_radius, mOuter_radius, value, mEnd_angle); OnPropertyChanged("StartAngle"); } }
        public float EndAngle { set { this.SetRoi(mCx, mCy, mInner_radius, mOuter_radius, mStart_angle, value); OnPropertyChanged("EndAngle"); } }
        #endregion

        public CDmvtArcRoi(int cx, int cy, int inner_radius, int outer_radius, float start_angle, float end_angle)
        {
            try
            {
                this.SetRoi(cx, cy, inner_radius, outer_radius, start_angle, end_angle);
            }
            catch (Exception)
            {
                // The caller never receives an object whose constructor threw, so base resources
                // are released here before the exception is rethrown with its original stack.
                base.Dispose(true);
                throw;
            }
        }
        public CDmvtArcRoi()
        {
            try
            {
                // Default arc: centre (5, 5), inner radius 1, outer radius 2, start angle 0, end
                // angle 100.
                this.SetRoi(5, 5, 1, 2, 0.0F, 100.0F);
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
                // The inner radius is stored under the key "InnRadius", not "InnerRadius", so any
                // reading code must use this exact key.
                info.AddValue("InnRadius", this.mInner_radius);
                info.AddValue("OuterRadius", this.mOuter_radius);
                info.AddValue("EndAngle", this.mEnd_angle);
                info.AddValue("StartAngle", this.mStart_angle);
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
