/*
 * Describes a ring around a centre by its inner and outer radius, restored from the X, Y,
 * Inner_radius and Outer_radius entries.
 */
using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtRingRoi
    {
        protected CDmvtRingRoi(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetRoi(info.GetInt32("X"), info.GetInt32("Y"), info.GetInt32("Inner_radius"), info.GetInt32("Outer_radius"));
        }

        /// <summary>
        /// The points whose distance from (cx, cy) lies from inner_radius to outer_radius.
        /// </summary>
        public void SetRoi(int cx, int cy, int inner_radius, int outer_radius)
        {
            mCx = cx;
            mCy = cy;
            mInner_radius = inner_radius;
            mOuter_radius = outer_radius;
        }

        internal override RectangleF GetLocalBounds()
        {
            // Only the outer radius sets the bounds; the hole does not shrink them.
            return Around(mCx, mCy, mOuter_radius);
        }

        internal override bool Contains(float x, float y)
        {
            return InRing(x, y, mCx, mCy, mInner_radius, mOuter_radius);
        }
    }
}
