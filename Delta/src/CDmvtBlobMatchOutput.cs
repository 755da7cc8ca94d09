/*
 * Value type carrying one match result: a position and angle with a separate origin point, a match
 * flag and score, contour and surface defect counts, a minimum-area rectangle, and further
 * measures such as an unsigned x/y/width/height box, area, perimeter, roundness and major axis. It
 * is read-only outside the assembly, where internal setters fill the remaining measures after
 * construction. As a struct it is copied on assignment, so setting a property on a copy leaves the
 * original unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Delta {
  [Serializable]
  public struct CDmvtBlobMatchOutput {
    private float mCx;

    private float mCy;

    private float mAngle;

    private float mOriCx;

    private float mOriCy;

    private int mContourDefectNum;

    private int mSurfaceDefectNum;

    private bool mMatch;

    private float mScore;

    private float mMin_area_rect_cx;

    private float mMin_area_rect_cy;

    private float mMin_area_rect_angle;

    private float mMin_area_rect_SSide;

    private float mMin_area_rect_LSide;

    private uint mBx;

    private uint mBy;

    private uint mBw;

    private uint mBh;

    private int mArea;

    private int mPerimeter;

    private float mRoundness;

    private float mMajorAxisLen;

    private float mMajorAxisAngle;

    /// <summary>
    /// Only the position, angle, origin, match flag, score, defect counts and rectangle come from
    /// arguments. The box, area, perimeter, roundness and major-axis fields start at zero until
    /// internal setters fill them. In the argument order, the contour count comes before the
    /// surface count, and rect_s (short side) comes before rect_l (long side), with score last.
    /// </summary>
    public CDmvtBlobMatchOutput(float x, float y, float angle, int contour_defect_num, int surface_defect_num, float ori_cx, float ori_cy, [MarshalAs(UnmanagedType.U1)] bool match, float rect_x, float rect_y, float rect_angle, float rect_s, float rect_l, float score) {
      mCx = x;
      mCy = y;
      mBx = 0;
      mBy = 0;
      mBw = 0;
      mBh = 0;
      mArea = 0;
      mAngle = angle;
      mOriCx = ori_cx;
      mOriCy = ori_cy;
      mMatch = match;
      mScore = score;
      mRoundness = 0F;
      mPerimeter = 0;
      mMajorAxisLen = 0F;
      mMajorAxisAngle = 0F;
      mContourDefectNum = contour_defect_num;
      mSurfaceDefectNum = surface_defect_num;
      mMin_area_rect_cx = rect_x;
      mMin_area_rect_cy = rect_y;
      mMin_area_rect_angle = rect_angle;
      mMin_area_rect_SSide = rect_s;
      mMin_area_rect_LSide = rect_l;
    }

    /// <summary>
    /// RectX, RectY, RectW and RectH read the unsigned box fields, not the minimum-area rectangle,
    /// whose values sit under the MinAreaRect properties.
    /// </summary>
    public uint RectX {
      get {
        return mBx;
      }
      internal set {
        mBx = value;
      }
    }

    public uint RectY {
      get {
        return mBy;
      }
      internal set {
        mBy = value;
      }
    }

    public uint RectW {
      get {
        return mBw;
      }
      internal set {
        mBw = value;
      }
    }

    public uint RectH {
      get {
        return mBh;
      }
      internal set {
        mBh = value;
      }
    }

    public float MajorAxisAngle {
      get {
        return mMajorAxisAngle;
      }
      internal set {
        mMajorAxisAngle = value;
      }
    }

    public float MajorAxisLength {
      get {
        return mMajorAxisLen;
      }
      internal set {
        mMajorAxisLen = value;
      }
    }

    public float Roundness {
      get {
        return mRoundness;
      }
      internal set {
        mRoundness = value;
      }
    }

    public int Perimeter {
      get {
        return mPerimeter;
      }
      internal set {
        mPerimeter = value;
      }
    }

    public int Area {
      get {
        return mArea;
      }
      internal set {
        mArea = value;
      }
    }

    /// <summary>
    /// The flag is marshalled as a one-byte value here and in the constructor, which matters only
    /// when crossing into native code.
    /// </summary>
    public bool Match {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return mMatch;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      internal set {
        mMatch = value;
      }
    }

    public float Score {
      get {
        return mScore;
      }
      internal set {
        mScore = value;
      }
    }

    /// <summary>
    /// X and Y come from the constructor's x and y, while OriCx and OriCy hold the separate ori_cx
    /// and ori_cy point.
    /// </summary>
    public float X {
      get {
        return mCx;
      }
      internal set {
        mCx = value;
      }
    }

    public float Y {
      get {
        return mCy;
      }
      internal set {
        mCy = value;
      }
    }

    public float Angle {
      get {
        return mAngle;
      }
      internal set {
        mAngle = value;
      }
    }

    public float OriCx {
      get {
        return mOriCx;
      }
      internal set {
        mOriCx = value;
      }
    }

    public float OriCy {
      get {
        return mOriCy;
      }
      internal set {
        mOriCy = value;
      }
    }

    /// <summary>
    /// Both counts are stored exactly as passed. A default-constructed value reports 0 defects and
    /// Match as false.
    /// </summary>
    public int SurfaceDefectNumber {
      get {
        return mSurfaceDefectNum;
      }
      internal set {
        mSurfaceDefectNum = value;
      }
    }

    public int ContourDefectNumber {
      get {
        return mContourDefectNum;
      }
      internal set {
        mContourDefectNum = value;
      }
    }

    public float MinAreaRectLongSide {
      get {
        return mMin_area_rect_LSide;
      }
      internal set {
        mMin_area_rect_LSide = value;
      }
    }

    public float MinAreaRectSmallSide {
      get {
        return mMin_area_rect_SSide;
      }
      internal set {
        mMin_area_rect_SSide = value;
      }
    }

    public float MinAreaRectAngle {
      get {
        return mMin_area_rect_angle;
      }
      internal set {
        mMin_area_rect_angle = value;
      }
    }

    public float MinAreaRectCy {
      get {
        return mMin_area_rect_cy;
      }
      internal set {
        mMin_area_rect_cy = value;
      }
    }

    public float MinAreaRectCx {
      get {
        return mMin_area_rect_cx;
      }
      internal set {
        mMin_area_rect_cx = value;
      }
    }
  }
}
