/*
 * Holds one spring width measurement: a width value and two peak points, set once by the
 * constructor and exposed read-only. The parameterless constructor leaves every value zero. Each
 * point property builds a new PointF from two stored floats on every read.
 */
using System;
using System.Drawing;

namespace Delta
{
    [Serializable]
    public class CDmvtSpringWidthInfo
    {
        private float mWidth = 0;
        private float mPeak1_X = 0;
        private float mPeak1_Y = 0;
        private float mPeak2_X = 0;
        private float mPeak2_Y = 0;

        /// <summary>
        /// The width comes last in the argument list but is stored first; the four coordinates fill
        /// Peak1 then Peak2.
        /// </summary>
        public CDmvtSpringWidthInfo(float x1, float y1, float x2, float y2, float w)
        {
            mWidth = w;
            mPeak1_X = x1;
            mPeak1_Y = y1;
            mPeak2_X = x2;
            mPeak2_Y = y2;
        }

        public CDmvtSpringWidthInfo() { }

        public float Width
        {
            get { return mWidth; }
        }

        public System.Drawing.PointF Peak1
        {
            get 
            {
                return (new PointF() { X = this.mPeak1_X, Y = this.mPeak1_Y });
            }
        }

        public System.Drawing.PointF Peak2
        {
            get
            {
                return (new PointF() { X = this.mPeak2_X, Y = this.mPeak2_Y });
            }
        }
    }
}
