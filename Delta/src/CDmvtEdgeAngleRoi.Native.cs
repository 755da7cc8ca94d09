using System.Drawing;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtEdgeAngleRoi
    {
        protected CDmvtEdgeAngleRoi(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetRoi(info.GetInt32("Left"), info.GetInt32("Top"), info.GetInt32("Right"), info.GetInt32("Bottom"),
                info.GetInt32("Length"), info.GetInt32("ScanDir"));
        }

        /// <summary>
        /// The pixels from column left to column right and from row top to row bottom; L and
        /// horiz_scan_dir are kept for the edge tools.
        /// </summary>
        public void SetRoi(int left, int top, int right, int bottom, int L, int horiz_scan_dir)
        {
            mLeft = left;
            mTop = top;
            mRight = right;
            mBottom = bottom;
            mLength = L;
            mHoriz_scan_dir = horiz_scan_dir;
        }

        /// <summary>
        /// Clockwise from the top left.
        /// </summary>
        public PointF[] GetFourCorner()
        {
            return new PointF[] { new PointF(mLeft, mTop), new PointF(mRight, mTop), new PointF(mRight, mBottom), new PointF(mLeft, mBottom) };
        }

        internal override RectangleF GetLocalBounds()
        {
            return new RectangleF(mLeft, mTop, mRight - mLeft, mBottom - mTop);
        }

        internal override bool Contains(float x, float y)
        {
            return x >= mLeft && x <= mRight && y >= mTop && y <= mBottom;
        }
    }
}
