using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtArcRoi
    {
        protected CDmvtArcRoi(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetRoi(info.GetInt32("X"), info.GetInt32("Y"), info.GetInt32("InnRadius"), info.GetInt32("OuterRadius"),
                info.GetSingle("StartAngle"), info.GetSingle("EndAngle"));
        }

        /// <summary>
        /// The part of the ring from inner_radius to outer_radius that runs from start_angle to
        /// end_angle, in degrees from the x axis towards the y axis.
        /// </summary>
        public void SetRoi(int cx, int cy, int inner_radius, int outer_radius, float start_angle, float end_angle)
        {
            mCx = cx;
            mCy = cy;
            mInner_radius = inner_radius;
            mOuter_radius = outer_radius;
            mStart_angle = start_angle;
            mEnd_angle = end_angle;
        }

        /// <summary>
        /// What SetRoi set, for the runs that scan along the radii.
        /// </summary>
        internal void GetRoi(out int cx, out int cy, out int inner_radius, out int outer_radius, out float start_angle, out float end_angle)
        {
            cx = mCx;
            cy = mCy;
            inner_radius = mInner_radius;
            outer_radius = mOuter_radius;
            start_angle = mStart_angle;
            end_angle = mEnd_angle;
        }

        internal override RectangleF GetLocalBounds()
        {
            return Around(mCx, mCy, mOuter_radius);
        }

        internal override bool Contains(float x, float y)
        {
            if (!InRing(x, y, mCx, mCy, mInner_radius, mOuter_radius))
                return false;
            double sweep = mEnd_angle - mStart_angle;
            double angle = Math.Atan2(y - mCy, x - mCx) * 180.0 / Math.PI - mStart_angle;
            return sweep >= 360 || ((angle % 360) + 360) % 360 <= ((sweep % 360) + 360) % 360;
        }
    }
}
