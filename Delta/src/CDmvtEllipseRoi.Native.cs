/*
 * Describes an elliptical region by its centre, two half axes and a rotation, restores it from
 * serialization, and answers bounds and point tests.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtEllipseRoi
    {
        protected CDmvtEllipseRoi(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetRoi(info.GetInt32("X"), info.GetInt32("Y"), info.GetInt32("Long"), info.GetInt32("Short"), info.GetSingle("Angle"));
        }

        /// <summary>
        /// h_long is the half axis along the ellipse's own x axis, which is turned by angle degrees.
        /// </summary>
        public void SetRoi(int cx, int cy, int h_long, int h_short, float angle)
        {
            mCx = cx;
            mCy = cy;
            mLong = h_long;
            mShort = h_short;
            mAngle = angle;
        }

        internal override RectangleF GetLocalBounds()
        {
            // Using the larger half axis as the radius bounds the ellipse at every angle, so the
            // rotation need not enter the box.
            return Around(mCx, mCy, Math.Max(mLong, mShort));
        }

        internal override bool Contains(float x, float y)
        {
            // The point is moved to the centre and turned back by the ellipse angle, so the
            // ellipse axes line up with X and Y.
            PointF p = CDmvtRigidTrans.Rotate(x - mCx, y - mCy, -mAngle, 0, 0);
            double a2 = (double)mLong * mLong, b2 = (double)mShort * mShort;
            // This is x²/a² + y²/b² ≤ 1 multiplied through by a²b², so nothing is divided. With
            // half axes 10 and 5, the point (10, 0) gives 100·25 = 2500 ≤ 2500, so the rim counts
            // as inside.
            return p.X * p.X * b2 + p.Y * p.Y * a2 <= a2 * b2;
        }
    }
}
