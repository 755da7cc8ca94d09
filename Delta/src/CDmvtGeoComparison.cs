/*
 * Holds the result of a geometric comparison as two sets of measurements, negative and positive,
 * each with an x and y position, width, height and area as floats. Values are set through the
 * constructor or through internal setters, so code outside the assembly can only read them. Every
 * setter keeps its field at zero or above by ignoring other values. The two other classes here
 * declare no members.
 */
using System;

namespace Delta
{
    /// <summary>
    /// CDmvtGeoComparison算法的处理结果类
    /// </summary>
    [Serializable]
    public class CDmvtGeoComparisonOutput
    {
        //X坐标
        private float mNegativeDefectX;
        //Y坐标
        private float mNegativeDefectY;
        //面积
        private float mNegativeDefectArea;
        //宽度
        private float mNegativeDefectWidth;
        //高度
        private float mNegativeDefectHeight;

        //X坐标
        private float mPositiveDefectX;
        //Y坐标
        private float mPositiveDefectY;
        //面积
        private float mPositiveDefectArea;
        //宽度
        private float mPositiveDefectWidth;
        //高度
        private float mPositiveDefectHeight;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtGeoComparisonOutput(float x1, float y1, float w1, float h1, float area1,
                                         float x2, float y2, float w2, float h2, float area2)
        {
            // Arguments come in two groups of x, y, width, height and area: the first group fills
            // the negative fields, the second the positive ones. Assigning fields directly skips
            // the setters' checks, so negative values passed here are stored as given.
            mNegativeDefectX = x1;
            mPositiveDefectX = x2;
            mNegativeDefectY = y1;
            mPositiveDefectY = y2;
            mNegativeDefectArea = area1;
            mPositiveDefectArea = area2;
            mNegativeDefectWidth = w1;
            mPositiveDefectWidth = w2;
            mNegativeDefectHeight = h1;
            mPositiveDefectHeight = h2;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtGeoComparisonOutput()
        {
            // All ten values start at zero.
            mNegativeDefectX = 0.0f;
            mPositiveDefectX = 0.0f;
            mNegativeDefectY = 0.0f;
            mPositiveDefectY = 0.0f;
            mNegativeDefectArea = 0.0f;
            mPositiveDefectArea = 0.0f;
            mNegativeDefectWidth = 0.0f;
            mPositiveDefectWidth = 0.0f;
            mNegativeDefectHeight = 0.0f;
            mPositiveDefectHeight = 0.0f;
        }

        public float PositiveDefectX
        {
            get { return mPositiveDefectX; }
            internal set
            {
                // A negative value is dropped without error and the old value kept. NaN also fails
                // 0 <= value, so it is dropped too. For example, setting -1.5 after 3.0 leaves
                // 3.0.
                if (0 <= value)
                {
                    mPositiveDefectX = value;
                }
            }
        }
        public float PositiveDefectY
        {
            get { return mPositiveDefectY; }
            internal set
            {
                if (0 <= value)
                {
                    mPositiveDefectY = value;
                }
            }
        }

        public float PositiveDefectWidth
        {
            get { return mPositiveDefectWidth; }
            internal set
            {
                if (0 <= value)
                {
                    mPositiveDefectWidth = value;
                }
            }
        }
        public float PositiveDefectHeight
        {
            get { return mPositiveDefectHeight; }
            internal set
            {
                if (0 <= value)
                {
                    mPositiveDefectHeight = value;
                }
            }
        }

        public float PositiveDefectArea
        {
            get { return mPositiveDefectArea; }
            internal set
            {
                if (0 <= value)
                {
                    mPositiveDefectArea = value;
                }
            }
        }

        /// <summary>
        /// The negative fields follow the same rule as the positive ones and can never be set below
        /// zero through their setters.
        /// </summary>
        public float NegativeDefectX
        {
            get { return mNegativeDefectX; }
            internal set
            {
                if (0 <= value)
                {
                    mNegativeDefectX = value;
                }
            }
        }
        public float NegativeDefectY
        {
            get { return mNegativeDefectY; }
            internal set
            {
                if (0 <= value)
                {
                    mNegativeDefectY = value;
                }
            }
        }

        public float NegativeDefectWidth
        {
            get { return mNegativeDefectWidth; }
            internal set
            {
                if (0 <= value)
                {
                    mNegativeDefectWidth = value;
                }
            }
        }
        public float NegativeDefectHeight
        {
            get { return mNegativeDefectHeight; }
            internal set
            {
                if (0 <= value)
                {
                    mNegativeDefectHeight = value;
                }
            }
        }

        /// <summary>
        /// Area is checked only against zero, with no link to width times height.
        /// </summary>
        public float NegativeDefectArea
        {
            get { return mNegativeDefectArea; }
            internal set
            {
                if (0 <= value)
                {
                    mNegativeDefectArea = value;
                }
            }
        }
    }

    /// <summary>
    /// 检查点线类
    /// </summary>
    public class CDmvtGeoComparison
    {
    }

    /// <summary>
    /// 最小二乘拟合计算类
    /// </summary>
    public class CDmvtGeoFitting
    {
    }
}
