using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtRotRectRoi
    {
        protected CDmvtRotRectRoi(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetRoi(info.GetInt32("X"), info.GetInt32("Y"), info.GetInt32("Width"), info.GetInt32("Height"), info.GetSingle("Angle"));
        }

        /// <summary>
        /// The points within half_width and half_height of (cx, cy) along the box's own axes, turned
        /// by angle degrees.
        /// </summary>
        public void SetRoi(int cx, int cy, int half_width, int half_height, float angle)
        {
            mCx = cx;
            mCy = cy;
            mHalf_width = half_width;
            mHalf_height = half_height;
            mAngle = angle;
        }

        /// <summary>
        /// Clockwise from the corner that is the top left before the turn.
        /// </summary>
        public PointF[] GetFourCorner()
        {
            PointF[] corners = new PointF[4];
            int[] sx = { -1, 1, 1, -1 };
            int[] sy = { -1, -1, 1, 1 };
            for (int i = 0; i < 4; i++)
                corners[i] = CDmvtRigidTrans.Rotate(sx[i] * mHalf_width, sy[i] * mHalf_height, mAngle, mCx, mCy);
            return corners;
        }

        internal override RectangleF GetLocalBounds()
        {
            return Around(mCx, mCy, (float)Math.Sqrt((double)mHalf_width * mHalf_width + (double)mHalf_height * mHalf_height));
        }

        internal override bool Contains(float x, float y)
        {
            PointF p = CDmvtRigidTrans.Rotate(x - mCx, y - mCy, -mAngle, 0, 0);
            return Math.Abs(p.X) <= mHalf_width && Math.Abs(p.Y) <= mHalf_height;
        }
    }
}
