/*
 * Holds one spring thickness measurement: two peak points and a thickness value, set once by the
 * constructor and exposed read-only. The parameterless constructor leaves every value zero. Each
 * point property builds a new PointF from two stored floats on every read.
 */
using System;
using System.Drawing;

namespace Delta
{
    [Serializable]
    public class CDmvtSpringThicknessInfo
    {
        private float mPeak1_X = 0;
        private float mPeak1_Y = 0;
        private float mPeak2_X = 0;
        private float mPeak2_Y = 0;
        private float mThickness = 0;

        public CDmvtSpringThicknessInfo(float x1, float y1, float x2, float y2, float thickness)
        {
            mPeak1_X = x1;
            mPeak1_Y = y1;
            mPeak2_X = x2;
            mPeak2_Y = y2;
            // The thickness is stored as given; nothing here compares it with the distance between
            // the two points.
            mThickness = thickness;
        }

        public CDmvtSpringThicknessInfo() { }

        public float Thickness
        {
            get { return mThickness; }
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
