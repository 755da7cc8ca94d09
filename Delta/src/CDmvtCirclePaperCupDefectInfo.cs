/*
 * Holds one defect's position and area as a serializable record: the constructor sets all three
 * values, the properties read them back, and only code in the same assembly can change them.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Delta
{
    [Serializable()]
    public class CDmvtCirclePaperCupDefectInfo
    {
        /// <summary>
        /// No unit or frame is fixed here, and values are stored exactly as passed.
        /// </summary>
        private float mPosX;
        private float mPosY;
        private int mArea;

        public CDmvtCirclePaperCupDefectInfo(float x, float y, int area)
        {
                mPosX = x;
                mPosY = y;
                mArea = area;
        }

        public float X
        {
            get { return mPosX; }
            internal set {mPosX = value;}
        }
        public float Y
        {
            get { return mPosY; }
            internal set { mPosY = value; }
        }
        public int Area
        {
            get { return mArea; }
            internal set { mArea = value; }
        }
    }
}
