/*
 * Value type holding a point and an area as floats; outside the assembly they can be read but are
 * set only through the constructor, since the setters are internal.
 */
using System;

namespace Delta {
  [Serializable]
  public struct CDmvtBlobMatchDefect {
    private float mCx;

    private float mCy;

    private float mArea;

    public CDmvtBlobMatchDefect(float x, float y, float area) {
      mCx = x;
      mCy = y;
      mArea = area;
    }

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

    public float Area {
      get {
        return mArea;
      }
      internal set {
        mArea = value;
      }
    }
  }
}
