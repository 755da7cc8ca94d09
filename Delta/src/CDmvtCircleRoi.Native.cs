/*
 * A circular region: the serialization constructor restores the centre and radius, and both the
 * bounds and the hit test are derived from mCx, mCy and mRadius.
 */
using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtCircleRoi
    {
        protected CDmvtCircleRoi(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetRoi(info.GetInt32("X"), info.GetInt32("Y"), info.GetInt32("Radius"));
        }

        public void SetRoi(int x, int y, int r)
        {
            mCx = x;
            mCy = y;
            mRadius = r;
        }

        internal override RectangleF GetLocalBounds()
        {
            return Around(mCx, mCy, mRadius);
        }

        internal override bool Contains(float x, float y)
        {
            // An inner radius of 0 makes the ring a full disk.
            return InRing(x, y, mCx, mCy, 0, mRadius);
        }
    }
}
