/*
 * Value type for one stain result: an image position as two floats and three integers for area,
 * total area and target count, each copied straight from the constructor. Public getters read the
 * values; internal setters let only this assembly change them after construction.
 * default(CDmvtStainElem) has every field at zero.
 */
using System;

namespace Delta
{
    [Serializable]
    public struct CDmvtStainElem
    {
        private float mPosX;
        private float mPosY;
        private int mArea;
        private int mTotalArea;
        private int mTargetCnt;

        /// <summary>
        /// Arguments map in order to X, Y, Area, TotalArea and Target.
        /// </summary>
        public CDmvtStainElem(float x, float y, int area, int total, int target)
        {
            mPosX = x;
            mPosY = y;
            mArea = area;
            mTotalArea = total;
            mTargetCnt = target;
        }

        /// <summary>
        /// 取得查詢得到的髒汙於影像中的 X 座標
        /// </summary>
        public float X
        {
            get { return mPosX; }
            internal set { mPosX = value; }
        }

        /// <summary>
        /// 取得查詢得到的髒汙於影像中的 Y 座標
        /// </summary>
        public float Y
        {
            get { return mPosY; }
            internal set { mPosY = value; }
        }

        /// <summary>
        /// 取得找到的髒汙的區塊(可能不止一個)總面積
        /// </summary>
        public int Area
        {
            get { return mArea; }
            internal set { mArea = value; }
        }

        /// <summary>
        /// 取得找到的髒汙的區塊(可能不止一個)面積總和
        /// </summary>
        public int TotalArea
        {
            get { return mTotalArea; }
            internal set { mTotalArea = value; }
        }

        /// <summary>
        /// 取得最後找到的區塊總數量
        /// </summary>
        public int Target
        {
            get { return mTargetCnt; }
            internal set { mTargetCnt = value; }
        }
    }
}
