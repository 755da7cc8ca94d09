/*
 * Holds the result of a caliper measurement: a distance, three coefficients, two points, two
 * intersection nodes and up to three lists of valid points. Every value is fixed at construction.
 * The getters copy values out, and each point-list getter builds a new array on every call, so
 * callers can't alter the stored result. The distance is kept exactly as passed in and is not
 * recomputed from the nodes. The third list is filled from the baseline argument and read back
 * through Region3ValidPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Delta
{
    [Serializable()]
    public class CDmvtCaliperToolOutput
    {
        private float mDistance;
        private float mCoefficientA;
        private float mCoefficientB;
        private float mCoefficientC;
        private PointF mPoint1;
        private PointF mPoint2;
        private PointF mIntersection1;
        private PointF mIntersection2;
        private List<PointF> mRegion1ValidPoint;
        private List<PointF> mRegion2ValidPoint;
        private List<PointF> mBaseLineValidPoint;

        /// <summary>
        /// The arguments are positional and easy to swap: in1 and in2 become Node1 and Node2, and
        /// pt1 and pt2 become Point1 and Point2.
        /// </summary>
        public CDmvtCaliperToolOutput(float a, float b, float c, float dist, PointF in1, PointF in2, PointF pt1, PointF pt2, List<PointF> region1, List<PointF> region2, List<PointF> baseline)
        {
            PointF temp;

            mDistance = dist;
            mPoint1.X = pt1.X;
            mPoint1.Y = pt1.Y;
            mPoint2.X = pt2.X;
            mPoint2.Y = pt2.Y;
            mCoefficientA = a;
            mCoefficientB = b;
            mCoefficientC = c;

            mIntersection1.X = in1.X;
            mIntersection1.Y = in1.Y;
            mIntersection2.X = in2.X;
            mIntersection2.Y = in2.Y;

            // Each list starts null and is created only when its argument holds at least one
            // point, so empty input reads back as null, not as an empty array.
            mRegion1ValidPoint = null;
            mRegion2ValidPoint = null;
            mBaseLineValidPoint = null;


            if (region1 != null && region1.Count > 0)
            {
                mRegion1ValidPoint = new List<PointF>();
                if (mRegion1ValidPoint != null)
                {
                    foreach (PointF p in region1)
                    {
                        temp = new PointF(p.X, p.Y); 
                        mRegion1ValidPoint.Add(temp); 
                    }
                }
            }

            if (region2 != null && region2.Count > 0)
            {
                mRegion2ValidPoint = new List<PointF>();
                if (mRegion2ValidPoint != null)
                {
                    foreach (PointF p in region2)
                    {
                        temp = new PointF(p.X, p.Y);
                        mRegion2ValidPoint.Add(temp);
                    }
                }
            }

            if (baseline != null && baseline.Count > 0)
            {
                mBaseLineValidPoint = new List<PointF>();
                if (mBaseLineValidPoint != null)
                {
                    foreach (PointF p in baseline)
                    {
                        temp = new PointF(p.X, p.Y); 
                        mBaseLineValidPoint.Add(temp); 
                    }
                }
            }
        }

        /// <summary>
        /// Returns the dist argument unchanged; nothing here relates it to the actual distance
        /// between Node1 and Node2.
        /// </summary>
        public float Node1ToNode2Dist
        {
            get
            {
                return mDistance;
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

        public PointF Point1
        {
            get
            {
                // PointF is a value type, so the caller receives a copy either way and cannot
                // modify the stored point.
                PointF pt=new PointF();

                pt.X = mPoint1.X;
                pt.Y = mPoint1.Y;
                return pt;
            }
        }

        public PointF Point2
        {
            get
            {
                PointF pt = new PointF();

                pt.X = mPoint2.X;
                pt.Y = mPoint2.Y;
                return pt;
            }
        }

        /// <summary>
        /// Node1 and Node2 return the intersection points in1 and in2 that were passed to the
        /// constructor.
        /// </summary>
        public PointF Node1
        {
            get
            {
                PointF pt = new PointF();

                pt.X = mIntersection1.X;
                pt.Y = mIntersection1.Y;
                return pt;
            }
        }

        public PointF Node2
        {
            get
            {
                PointF pt = new PointF();

                pt.X = mIntersection2.X;
                pt.Y = mIntersection2.Y;
                return pt;
            }
        }

        /// <summary>
        /// Returns null when the region had no points; otherwise it returns a new array on each
        /// call, so reading the property repeatedly allocates each time.
        /// </summary>
        public PointF[] Region1ValidPoint
        {
            get
            {
                if (mRegion1ValidPoint != null && mRegion1ValidPoint.Count > 0)
                {
                    return mRegion1ValidPoint.ToArray();
                }
                return null;
            }
        }

        public PointF[] Region2ValidPoint
        {
            get
            {
                if (mRegion2ValidPoint != null && mRegion2ValidPoint.Count > 0)
                {
                    return mRegion2ValidPoint.ToArray();
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the list built from the constructor's baseline argument, not a separate third
        /// region.
        /// </summary>
        public PointF[] Region3ValidPoint
        {
            get
            {
                if (mBaseLineValidPoint != null && mBaseLineValidPoint.Count > 0)
                {
                    return mBaseLineValidPoint.ToArray();
                }
                return null;
            }
        }
    }
}
