/*
 * Holds a rectangle as its top-left pixel and size, restored from serialized X, Y, Width and
 * Height, and derives its corners, bounds and point test with inclusive right and bottom edges.
 */
using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtRectRoi
    {
        protected CDmvtRectRoi(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetRoi(info.GetInt32("X"), info.GetInt32("Y"), info.GetInt32("Width"), info.GetInt32("Height"));
        }

        /// <summary>
        /// The w x h pixels whose top-left one is (x, y).
        /// </summary>
        public void SetRoi(int x, int y, int w, int h)
        {
            mLTx = x;
            mLTy = y;
            mWidth = w;
            mHeight = h;
        }

        /// <summary>
        /// The outer pixel centres, clockwise from the top left.
        /// </summary>
        public PointF[] GetFourCorner()
        {
            int right = mLTx + mWidth - 1;
            int bottom = mLTy + mHeight - 1;
            return new PointF[] { new PointF(mLTx, mLTy), new PointF(right, mLTy), new PointF(right, bottom), new PointF(mLTx, bottom) };
        }

        internal override RectangleF GetLocalBounds()
        {
            // Both edges are inclusive, so x 10 with width 5 spans 10 to 14, a bounds width of 4.
            return new RectangleF(mLTx, mLTy, mWidth - 1, mHeight - 1);
        }

        internal override bool Contains(float x, float y)
        {
            // Inclusive on all sides like GetFourCorner; a 1 x 1 region contains only its own
            // point.
            return x >= mLTx && x <= mLTx + mWidth - 1 && y >= mLTy && y <= mLTy + mHeight - 1;
        }
    }
}
