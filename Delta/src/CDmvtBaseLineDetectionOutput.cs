/*
 * Holds the result of a baseline detection as fixed values: three coefficients, the line angle,
 * the angle perpendicular to it and a list of valid points. The constructor copies the point list
 * it is given, and ValidPoint builds a new array on each read, so neither the caller's list nor a
 * returned array can change the stored points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Delta
{
    [Serializable()]
    public class CDmvtBaseLineDetectionOutput
    {
        private float mCoefficientA;
        private float mCoefficientB;
        private float mCoefficientC;
        private float mBaseLineAngle;
        private float mAnglePerpendicularToLine;
        private List<PointF> mValidPoint;


        public CDmvtBaseLineDetectionOutput(float a, float b, float c,float line_angle, float angle, List<PointF> pt)
        {
            PointF temp;

            mValidPoint = null;
            mCoefficientA = a;
            mCoefficientB = b;
            mCoefficientC = c;
            mBaseLineAngle = line_angle;
            mAnglePerpendicularToLine = angle;
            // A null or empty list leaves mValidPoint null rather than empty, which is the case
            // ValidPoint tests for.
            if(pt != null && pt.Count > 0)
            {                 
                mValidPoint = new List<PointF>();
                if(mValidPoint != null)
                {
                    foreach (PointF p in pt)
                    {
                        temp = new PointF(p.X, p.Y); 
                        mValidPoint.Add(temp); 
                    }
                }
            }
        }


        public float CoefficientA
        {
            get
            {
                return mCoefficientA;
            }
        }

        public float CoefficientB
        {
            get
            {
                return mCoefficientB;
            }
        }

        public float CoefficientC
        {
            get
            {
                return mCoefficientC;
            }
        }

        public float BaseLineAngle
        {
            get
            {
                return mBaseLineAngle;
            }
        }

        public float AnglePerpendicularToLine
        {
            get
            {
                return mAnglePerpendicularToLine;
            }
        }

        public PointF[] ValidPoint
        {
            get
            {
                // Returns null, not an empty array, when there were no points, so callers must
                // check for null before iterating.
                if(mValidPoint != null && mValidPoint.Count > 0)
                {
                    return mValidPoint.ToArray();
                }
                return null;
            }
        }
    }

}
