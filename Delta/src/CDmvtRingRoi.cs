/*
 * Describes a ring-shaped region of interest by its centre and its inner and outer radius. All
 * four values go to SetRoi from the constructors and from each property setter. Unlike the other
 * shapes here, each property also has a getter that returns its stored field directly.
 * GetObjectData writes the four fields and DrawValue for serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtRingRoi : CDmvtRoi
    {
        #region Property
        private int mCx = new int();
        private int mCy = new int();
        private int mInner_radius = new int();
        private int mOuter_radius = new int();
        /// <summary>
        /// PropertyChanged is raised only after SetRoi returns normally.
        /// </summary>
        public int X { get { return mCx; } set { this.SetRoi(value, mCy, mInner_radius, mOuter_radius); OnPropertyChanged("X"); } }
        /// <summary>
        /// The three untouched arguments come from the same fields that the getters read.
        /// </summary>
        public int Y { get { return mCy; } set { this.SetRoi(mCx, value, mInner_radius, mOuter_radius); OnPropertyChanged("Y"); } }
        public int InnerRadius { get { return mInner_radius; } set { this.SetRoi(mCx, mCy, value, mOuter_radius); OnPropertyChanged("InnerRadius"); } }
        public int OuterRadius { get { return mOuter_radius; } set { this.SetRoi(mCx, mCy, mInner_radius, value); OnPropertyChanged("OuterRadius"); } }
        #endregion
        public CDmvtRingRoi(int cx, int cy, int inner_radius, int outer_radius)
        {
            try
            {
                this.SetRoi(cx, cy, inner_radius, outer_radius);
            }
            catch (Exception)
            {
                // Base resources are released before the exception is rethrown, because the caller
                // never obtains the partly built object.
                base.Dispose(true);
                throw;
            }
        }
        public CDmvtRingRoi()
        {
            try
            {
                // Default ring: centre (5, 5), inner radius 1, outer radius 2.
                this.SetRoi(5, 5, 1, 2);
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
                // The radii are stored under "Inner_radius" and "Outer_radius", which differ from
                // the property names and from the "InnRadius" key that the arc class uses.
                info.AddValue("Inner_radius", this.mInner_radius);
                info.AddValue("Outer_radius", this.mOuter_radius);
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
                    // Placed in finally, so base disposal runs even if DisposeManagedResource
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
