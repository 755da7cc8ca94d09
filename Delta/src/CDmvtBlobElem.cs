/*
 * Holds the measurements of one blob as a plain value type whose fields are laid out in
 * declaration order, so it can be marshalled as a flat record. Each private field is exposed
 * through a property that anyone can read but only code in the same assembly can set, so outside
 * callers see read-only results. The accessors do no checking or conversion, and a default
 * instance reads as zeros and false.
 */
namespace Delta
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout ties the marshalled byte layout to field order, so reordering, adding or
    /// retyping a field changes that shape. Because this is a struct, setting a property on a copy,
    /// such as one returned by a list indexer, leaves the original unchanged.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    public struct CDmvtBlobElem
    {
        private int mArea;
        private int mPerimeter;
        /// <summary>
        /// U1 marshals the flag as a single byte instead of the four-byte default for bool, which
        /// keeps the unmanaged size and the offsets of every later field in line.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        private bool mBlobInBoundary;
        /// <summary>
        /// Exposed as RectX, RectY, RectW and RectH; being unsigned, these four cannot hold
        /// negative values.
        /// </summary>
        private uint mBx;
        private uint mBy;
        private uint mBw;
        private uint mBh;
        /// <summary>
        /// Exposed as X and Y rather than under their own names.
        /// </summary>
        private float mCx;
        private float mCy;
        private float mRoundness;
        private float mMajorAxisLen;
        private float mMajorAxisAngle;
        private float mMin_area_rect_cx;
        private float mMin_area_rect_cy;
        private float mMin_area_rect_angle;
        /// <summary>
        /// SSide and LSide back MinAreaRectSmallSide and MinAreaRectLongSide, and their declaration
        /// order, not the property order below, sets the layout.
        /// </summary>
        private float mMin_area_rect_SSide;
        private float mMin_area_rect_LSide;
        public bool InBoundary
        {
            // The return and parameter attributes repeat the one-byte bool marshalling for the
            // accessors themselves.
            [return: MarshalAs(UnmanagedType.U1)]
            get =>
                this.mBlobInBoundary;
            [param: MarshalAs(UnmanagedType.U1)]
            internal set
            {
                this.mBlobInBoundary = value;
            }
        }
        public float MinAreaRectLongSide
        {
            get =>
                this.mMin_area_rect_LSide;
            internal set
            {
                this.mMin_area_rect_LSide = value;
            }
        }
        public float MinAreaRectSmallSide
        {
            get =>
                this.mMin_area_rect_SSide;
            internal set
            {
                this.mMin_area_rect_SSide = value;
            }
        }
        public float MinAreaRectAngle
        {
            get =>
                this.mMin_area_rect_angle;
            internal set
            {
                this.mMin_area_rect_angle = value;
            }
        }
        public float MinAreaRectCy
        {
            get =>
                this.mMin_area_rect_cy;
            internal set
            {
                this.mMin_area_rect_cy = value;
            }
        }
        public float MinAreaRectCx
        {
            get =>
                this.mMin_area_rect_cx;
            internal set
            {
                this.mMin_area_rect_cx = value;
            }
        }
        public uint RectX
        {
            get =>
                this.mBx;
            internal set
            {
                this.mBx = value;
            }
        }
        public uint RectY
        {
            get =>
                this.mBy;
            internal set
            {
                this.mBy = value;
            }
        }
        public uint RectW
        {
            get =>
                this.mBw;
            internal set
            {
                this.mBw = value;
            }
        }
        public uint RectH
        {
            get =>
                this.mBh;
            internal set
            {
                this.mBh = value;
            }
        }
        public float MajorAxisAngle
        {
            get =>
                this.mMajorAxisAngle;
            internal set
            {
                this.mMajorAxisAngle = value;
            }
        }
        public float MajorAxisLength
        {
            get =>
                this.mMajorAxisLen;
            internal set
            {
                this.mMajorAxisLen = value;
            }
        }
        public float Roundness
        {
            get =>
                this.mRoundness;
            internal set
            {
                this.mRoundness = value;
            }
        }
        public int Perimeter
        {
            get =>
                this.mPerimeter;
            internal set
            {
                this.mPerimeter = value;
            }
        }
        public int Area
        {
            get =>
                this.mArea;
            internal set
            {
                this.mArea = value;
            }
        }
        /// <summary>
        /// X and Y read mCx and mCy, not the rectangle origin held in RectX and RectY.
        /// </summary>
        public float X
        {
            get =>
                this.mCx;
            internal set
            {
                this.mCx = value;
            }
        }
        public float Y
        {
            get =>
                this.mCy;
            internal set
            {
                this.mCy = value;
            }
        }
    }
}
