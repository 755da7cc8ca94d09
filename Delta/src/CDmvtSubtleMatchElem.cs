/*
 * Value type for one match result: a point X, Y, a rectangle given by RectX, RectY, RectW and
 * RectH, and an Area count, all integers. The constructor copies its seven arguments straight into
 * the fields. Public getters read them, and internal setters let only this assembly change them.
 * default gives every field zero. Nothing here checks that the point lies inside the rectangle or
 * that the width and height are positive.
 */
using System;

namespace Delta
{
    [Serializable]
    public struct CDmvtSubtleMatchElem
    {
        private int mCx;
        private int mCy;
        private int mBx;
        private int mBy;
        private int mBw;
        private int mBh;
        private int mArea;

        /// <summary>
        /// x and y fill X and Y; bx, by, bw and bh fill RectX, RectY, RectW and RectH; area fills
        /// Area.
        /// </summary>
        public CDmvtSubtleMatchElem(int x, int y, int bx, int by, int bw, int bh, int area)
        {
            mCx = x;
            mCy = y;
            mBx = bx;
            mBy = by;
            mBw = bw;
            mBh = bh;
            mArea = area;
        }

        /// <summary>
        /// 取得查詢得到的點的 X 座標
        /// </summary>
        public int X
        {
            get { return mCx; }
            internal set { mCx = value; }
        }

        /// <summary>
        /// 取得查詢得到的點的 Y 座標
        /// </summary>
        public int Y
        {
            get { return mCy; }
            internal set { mCy = value; }
        }

        /// <summary>
        /// 取得查詢得到的區塊的 X 座標
        /// </summary>
        public int RectX
        {
            get { return mBx; }
            internal set { mBx = value; }
        }

        /// <summary>
        /// 取得查詢得到的區塊的 Y 座標
        /// </summary>
        public int RectY
        {
            get { return mBy; }
            internal set { mBy = value; }
        }

        /// <summary>
        /// 取得查詢得到的區塊寬度
        /// </summary>
        public int RectW
        {
            get { return mBw; }
            internal set { mBw = value; }
        }

        /// <summary>
        /// 取得查詢得到的區塊高度
        /// </summary>
        public int RectH
        {
            get { return mBh; }
            internal set { mBh = value; }
        }

        /// <summary>
        /// 取得查詢得到的區塊內的像素個數
        /// </summary>
        public int Area
        {
            get { return mArea; }
            internal set { mArea = value; }
        }
    }
}
