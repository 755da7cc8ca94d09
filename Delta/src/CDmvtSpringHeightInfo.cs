/*
 * Holds one spring height measurement: two fit points, a peak point, the height, coefficients A
 * and B of a fitted line, and which of two line forms those coefficients follow. The constructor
 * copies every argument into a private field and maps the line-form argument to a code of 0, 1 or
 * 2. The Type getter maps that code back to the enum. Values have no setters, so they stay as set
 * at construction. Each point property builds a new PointF from two stored floats on every read,
 * and changing the returned struct leaves this object unchanged. The parameterless constructor
 * leaves every value zero and the code at 2.
 */
using System;
using System.Drawing;

namespace Delta
{
    [Serializable]
    public class CDmvtSpringHeightInfo
    {
        /// <summary>
        /// Line-form code: 0 and 1 stand for the two line forms, and any other value reads as
        /// FAILURE, so an object made by the parameterless constructor reports FAILURE.
        /// </summary>
        private int mType = 2;
        private float mPeakX = 0;
        private float mPeakY = 0;
        private float mHeight = 0;
        private float mFit1_X = 0;
        private float mFit1_Y = 0;
        private float mFit2_X = 0;
        private float mFit2_Y = 0;
        /// <summary>
        /// A and B take their meaning from Type: with X_EQUAL_AY_ADD_B the line is x = A*y + B, and
        /// with Y_EQUAL_AX_ADD_B it is y = A*x + B.
        /// </summary>
        private float mCoefficientA = 0;
        private float mCoefficientB = 0;

        /// <summary>
        /// Argument order differs from field order: both fit points come first, then the peak,
        /// height, A, B, and the line form as an int compared against the enum values.
        /// </summary>
        public CDmvtSpringHeightInfo(
            float fit_x1,
            float fit_y1,
            float fit_x2,
            float fit_y2,
            float peak_x,
            float peak_y,
            float h,
            float a,
            float b,
            int type
        ) {
            mPeakX = peak_x;
            mPeakY = peak_y;
            mHeight = h;
            mFit1_X = fit_x1;
            mFit1_Y = fit_y1;
            mFit2_X = fit_x2;
            mFit2_Y = fit_y2;
            mCoefficientA = a;
            mCoefficientB = b;
            // Any type value other than the two line forms is stored as 2, so Type then reports
            // FAILURE.
            if (type == (int)CDMVT_LINE_EQUATION.X_EQUAL_AY_ADD_B)
            {
                mType = 0;
            }
            else
            {
                if (type == (int)CDMVT_LINE_EQUATION.Y_EQUAL_AX_ADD_B)
                {
                    mType = 1;
                }
                else
                {
                    mType = 2;
                }
            }
        }

        public CDmvtSpringHeightInfo() { }

        public float Height
        {
            get { return mHeight; }
        }

        /// <summary>
        /// Reverses the constructor's mapping; any stored value other than 0 or 1, including the
        /// default, reads as FAILURE.
        /// </summary>
        public CDMVT_LINE_EQUATION Type
        {
            get 
            {
                switch(mType)
                {
                    case 0:
                        return CDMVT_LINE_EQUATION.X_EQUAL_AY_ADD_B;
                    case 1:
                        return CDMVT_LINE_EQUATION.Y_EQUAL_AX_ADD_B;
                    default:
                        return CDMVT_LINE_EQUATION.FAILURE;
                }
            }
        }

        public float CoefficientA
        {
            get { return mCoefficientA; }
        }

        public float CoefficientB
        {
            get { return mCoefficientB; }
        }

        public System.Drawing.PointF Fit1
        {
            get
            {
                return (new PointF() { X = this.mFit1_X, Y = this.mFit1_Y });
            }
        }

        public System.Drawing.PointF Fit2
        {
            get
            {
                return (new PointF() { X = this.mFit2_X, Y = this.mFit2_Y });
            }
        }

        public System.Drawing.PointF Peak
        {
            get
            {
                return (new PointF() { X = this.mPeakX, Y = this.mPeakY });
            }
        }
    }
}
