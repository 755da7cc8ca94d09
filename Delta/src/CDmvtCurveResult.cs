/*
 * Result types for curve inspection: a sample point with an accepted flag, a block result, a
 * surface defect with its image and profile, and an edge-angle result. The constructors set every
 * field. After that, only the point and the edge result can change, and only the point's setters
 * are public. Box and centre are rebuilt as System.Drawing values on every read. Both status
 * properties map the stored integer onto DMVT_BLOCK_INSPECTION_STATUS in the same way.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;

namespace Delta
{
    /// <summary>
    /// One sample point on a curve; unlike the other result classes, all of its values stay
    /// publicly writable after construction.
    /// </summary>
    [Serializable()]
    public class CDmvtCurvePointInfo
    {
        float mPosX;
        float mPosY;
        bool mAccepted;

        public CDmvtCurvePointInfo(float x, float y, bool accepted)
        {
            mPosX = x;
            mPosY = y;
            mAccepted = accepted;
        }

        public float X
        {
            get { return mPosX; }
            set { mPosX = value; }
        }

        public float Y
        {
            get { return mPosY; }
            set { mPosY = value; }
        }

        public bool Accepted
        {
            get { return mAccepted; }
            set { mAccepted = value; }
        }
    }

    /// <summary>
    /// One inspected block: its box, centre, angle, score and a raw status code, all read-only once
    /// constructed.
    /// </summary>
    [Serializable()]
    public class CDmvtCurveInspectionOutput
    {
        int     mBx;
        int     mBy;
        int     mBw;
        int     mBh;
        int     mInspectionStatus;
        float   mPosX;
        float   mPosY;
        float   mScore;
        float   mAngle;

        /// <summary>
        /// The parameter order differs from the field order: angle comes before score, and status
        /// comes last, so positional callers must follow this order.
        /// </summary>
        public CDmvtCurveInspectionOutput(int bx, int by, int bw, int bh, float x, float y, float angle, float score, int status)
        {
            mBx = bx;
            mBy = by;
            mBw = bw;
            mBh = bh;
            mPosX = x;
            mPosY = y;
            mScore = score;
            mAngle = angle;
            mInspectionStatus = status;
        }

        /// <summary>
        /// Turns the raw code into the enum. Zero or negative gives NoDefect, and anything above 3
        /// is clamped to 3. For example, a stored 7 reads the same as 3, while a stored 2 is cast
        /// directly.
        /// </summary>
        public DMVT_BLOCK_INSPECTION_STATUS BlockInspectionStatus
        {
            get
            {
                int code = mInspectionStatus;

                if(code <= 0)
                    return DMVT_BLOCK_INSPECTION_STATUS.NoDefect;

                if(code > 3)
                    code = 3;

                return  (DMVT_BLOCK_INSPECTION_STATUS)code;
            }
        }

        public float Score
        {
            get { return mScore; }
        }

        public float Angle
        {
            get { return mAngle; }
        }

        /// <summary>
        /// A new PointF is built on every read, so changing the returned value does not alter this
        /// object.
        /// </summary>
        public PointF BlockCenter
        {
            get
            {
                PointF ret = new PointF();
                ret.X = mPosX;
                ret.Y = mPosY;
                return ret;
            }
        }

        /// <summary>
        /// The stored width and height go into the Rectangle unchecked, so any negative values pass
        /// through as they are.
        /// </summary>
        public Rectangle BoundaryBox
        {
            get
            {
                Rectangle ret = new Rectangle();
                ret.X       = mBx;
                ret.Y       = mBy;
                ret.Width   = mBw;
                ret.Height  = mBh;
                return ret;
            }
        }
    }

    /// <summary>
    /// A defect found on the curve surface. It adds area, a feature image and a profile byte array
    /// to the block data; the image and array references are kept as passed, not copied.
    /// </summary>
    [Serializable()]
    public class CDmvtCurveSurfaceDefect
    {
        int          mBx;
        int          mBy;
        int          mBw;
        int          mBh;
        int          mArea;
        int          mInspectionStatus;
        float        mPosX;
        float        mPosY;
        float        mAngle;
        CDmvtImage   mImage;
        byte[]       mProfile;

        /// <summary>
        /// Area and status follow angle, and the image and profile come last.
        /// </summary>
        public CDmvtCurveSurfaceDefect(int bx,  int by,  int bw, int bh,  float x, float y, float angle, int area, int status, 
                                        CDmvtImage img, byte[] profile)
        {
            mBx = bx;
            mBy = by;
            mBw = bw;
            mBh = bh;
            mPosX = x;
            mPosY = y;
            mArea = area;
            mAngle = angle;
            mImage = img;
            mProfile = profile;
            mInspectionStatus = status;
        }

        public int Area
        {
            get { return mArea; }
        }

        /// <summary>
        /// Clamps the same way as the block output: codes at or below zero give NoDefect, and codes
        /// above 3 become 3.
        /// </summary>
        public DMVT_BLOCK_INSPECTION_STATUS BlockInspectionStatus
        {
            get
            {
                int code = mInspectionStatus;

                if (code <= 0)
                    return DMVT_BLOCK_INSPECTION_STATUS.NoDefect;

                if (code > 3)
                    code = 3;

                return (DMVT_BLOCK_INSPECTION_STATUS)code;
            }
        }

        public float Angle
        {
            get { return mAngle; }
        }

        public PointF BlockCenter
        {
            get
            {
                PointF ret = new PointF();
                ret.X = mPosX;
                ret.Y = mPosY;
                return ret;
            }
        }

        public Rectangle BoundaryBox
        {
            get
            {
                Rectangle ret = new Rectangle();
                ret.X = mBx;
                ret.Y = mBy;
                ret.Width = mBw;
                ret.Height = mBh;
                return ret;
            }
        }

        /// <summary>
        /// Returns the same image instance given to the constructor, which may be null.
        /// </summary>
        public CDmvtImage FeatureImage
        {
            get { return mImage; }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller's writes to it change this defect's
        /// profile.
        /// </summary>
        public byte[] Profile
        {
            get { return mProfile; }
        }
    }

    /// <summary>
    /// A value type, so each copy holds its own start, end and angle; the setters are internal, so
    /// code outside the assembly can only read them.
    /// </summary>
    [Serializable()]
    public struct CDmvtEdgeAngleResult
    {
        float   mStartX;
        float   mStartY;
        float   mAngle;
        float   mEndX;
        float   mEndY;

        public CDmvtEdgeAngleResult(float sx, float sy, float angle, float ex, float ey)
        {
            mStartX = sx;
            mStartY = sy;
            mAngle  = angle;
            mEndX   = ex;
            mEndY   = ey;
        }

        public float StartX
        {
            get
            {
                return mStartX;
            }
            internal set
            {
                mStartX = value;
            }
        }

        public float StartY
        {
            get
            {
                return mStartY;
            }
            internal set
            {
                mStartY = value;
            }
        }

        public float Angle
        {
            get
            {
                return mAngle;
            }
            internal set
            {
                mAngle = value;
            }
        }

        public float EndX
        {
            get
            {
                return mEndX;
            }
            internal set
            {
                mEndX = value;
            }
        }

        public float EndY
        {
            get
            {
                return mEndY;
            }
            internal set
            {
                mEndY = value;
            }
        }
    }
}
