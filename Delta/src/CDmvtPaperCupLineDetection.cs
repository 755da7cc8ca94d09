/*
 * Carries one line-detection result: an angle and two integer centres, one for a line ROI and one
 * for its mask ROI, all set at construction and exposed read-only.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Delta
{
    [Serializable()]
    public class CDmvtPaperCupLineDetection
    {
        private float mAngle;

        private int mLineRoiX;
        private int mLineRoiY;
        private int mLineMaskRoiX;
        private int mLineMaskRoiY;

        public CDmvtPaperCupLineDetection(int roi_x, int roi_y, int mask_roi_x, int mask_roi_y, float angle)
        {
            mAngle = angle;
            mLineRoiX = roi_x;
            mLineRoiY = roi_y;
            mLineMaskRoiX = mask_roi_x;
            mLineMaskRoiY = mask_roi_y;
        }

        public float Angle
        {
            get { return mAngle; }
        }

        /// <summary>
        /// A new System.Drawing.Point is built from the stored coordinates on each read. Point is a
        /// value type, so changing the returned copy leaves this object unchanged.
        /// </summary>
        public Point LineRoiCenter
        {
            get
            {
                Point center = new Point();
                center.X = mLineRoiX;
                center.Y = mLineRoiY;
                return center;
            }
        }

        public Point LineMaskRoiCenter
        {
            get
            {
                Point center = new Point();
                center.X = mLineMaskRoiX;
                center.Y = mLineMaskRoiY;
                return center;
            }
        }
    }
}
