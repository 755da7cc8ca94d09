/*
 * Holds the measurements of one blob: its center, area, point count, roundness, major axis,
 * bounding box, boundary flag and minimum-area rectangle. Values go in through the Set methods and
 * come back through Get methods, which mostly write into ref arguments, so callers pass in their
 * own variables. Nothing is computed here, and no call order is enforced, so a Get before its
 * matching Set yields zero or false.
 */
using System;
using U32 = System.UInt32;
using S32 = System.Int32;

namespace Delta
{
    /// <summary>
    /// Marked serializable, and every field is a primitive value, so a serialized copy carries the
    /// whole measurement set.
    /// </summary>
    [Serializable]
    class CDmvtBlobOutput
    {
        private bool mBlobInBoundary;
        private float mCx; //! center x
        private float mCy; //! center y
        private float mRoundness;
        private float mMajorAxisLen;
        private float mMajorAxisAngle;
        private U32 mArea; // Blob 면적
        private U32 mPerimeter; // Blob 구성점 개수 -> perimeter 와 동일
        private U32 mElemRectX;
        private U32 mElemRectY;
        private U32 mElemRectW;
        private U32 mElemRectH;

        private float mMin_area_rect_cx; // min area rect center x 
        private float mMin_area_rect_cy; // min area rect center y
        private float mMin_area_rect_angle; // min area rect angle
        private float mMin_area_rect_ShortSide; // min area rect short side
        private float mMin_area_rect_LengthSide; // min area rect length side

        /// <summary>
        /// Sets every field to zero or false, which matches the defaults a new object already has,
        /// so an unfilled record reads as an empty blob.
        /// </summary>
        public CDmvtBlobOutput()
        {
            mCx = 0.0f;
            mCy = 0.0f;
            mArea = 0;
            mPerimeter = 0;
            mRoundness = 0.0f;
            mElemRectX = 0;
            mElemRectY = 0;
            mElemRectW = 0;
            mElemRectH = 0;
            mMajorAxisLen = 0.0f;
            mMajorAxisAngle = 0.0f;

            mBlobInBoundary = false;

            mMin_area_rect_cx = 0.0f;
            mMin_area_rect_cy = 0.0f;
            mMin_area_rect_angle = 0.0f;
            mMin_area_rect_ShortSide = 0.0f;
            mMin_area_rect_LengthSide = 0.0f;
        }

        /// <summary>
        /// The area is stored unsigned but handed back as a signed int. In the default unchecked
        /// context, a value above 2,147,483,647 wraps to a negative number: 3,000,000,000 comes
        /// back as -1,294,967,296.
        /// </summary>
        public void GetArea(ref S32 value)
        {
            value = (S32)mArea;
        }
        
        /// <summary>
        /// The same unsigned-to-signed narrowing as in GetArea applies to the point count.
        /// </summary>
        public void GetPerimeter(ref S32 value)
        {
            value = (S32)mPerimeter;
        }

        public void SetRoundness(float value)
        {
            mRoundness = value;
        }
        
        public void SetMajorAxisLen(float len)
        {
            mMajorAxisLen = len;
        }

        public void GetRoundness(ref float value)
        {
            value = mRoundness;
        }

        /// <summary>
        /// Unlike the other getters, the flag is returned directly rather than through a ref
        /// argument.
        /// </summary>
        public System.Boolean GetBlobInBoundaryFlag()
        {
            return mBlobInBoundary;
        }

        public void GetMajorAxisLen(ref float len)
        {
            len = mMajorAxisLen;
        }

        public void SetArea(U32 value)
        {
            mArea = value;
        }
        
        public void SetMajorAxisAngle(float angle)
        {
            mMajorAxisAngle = angle;
        }

        public void SetElemCenter(float x, float y)
        {
            mCx = x;
            mCy = y;
        }

        public void GetMajorAxisAngle(ref float angle)
        {
            angle = mMajorAxisAngle;
        }
        public void SetPerimeter(U32 value)
        {
            mPerimeter = value;
        }
        public void SetBlobInBoundaryFlag(System.Boolean flag)
        {
            mBlobInBoundary = flag;
        }

        public void GetElemCenter(ref float x, ref float y)
        {
            x = mCx;
            y = mCy;
        }

        /// <summary>
        /// All four values are unsigned, so the stored box cannot have a negative origin or size.
        /// </summary>
        public void SetElemBBox(U32 x, U32 y, U32 w, U32 h)
        {
            mElemRectX = x;
            mElemRectY = y;
            mElemRectW = w;
            mElemRectH = h;
        }

        public void GetElemBBox(ref U32 x, ref U32 y, ref U32 w, ref U32 h)
        {
            x = mElemRectX;
            y = mElemRectY;
            w = mElemRectW;
            h = mElemRectH;
        }

        /// <summary>
        /// The long side is passed before the short side, and the getter uses the same order, so
        /// swapped arguments silently swap the two sides.
        /// </summary>
        public void SetMinAreaRectInformation(float x, float y, float angle, float lengthside, float shortside)
        {
            mMin_area_rect_cx = x;
            mMin_area_rect_cy = y;
            mMin_area_rect_angle = angle;
            mMin_area_rect_ShortSide = shortside;
            mMin_area_rect_LengthSide = lengthside;
        }

        /// <summary>
        /// Writes all five values in the same order that SetMinAreaRectInformation takes them.
        /// </summary>
        public void GetMinAreaRectInformation(ref float x, ref float y, ref float angle, ref float lengthside, ref float shortside)
        {
            x = mMin_area_rect_cx;
            y = mMin_area_rect_cy;
            angle = mMin_area_rect_angle;
            shortside = mMin_area_rect_ShortSide;
            lengthside = mMin_area_rect_LengthSide;
        }

    };
}
