/*
 * Holds the settings of a filter stage: an area range, a gray-level range, a replacement gray
 * value and a flag choosing white or black. The range setters keep each lower bound at or below
 * its upper bound by silently ignoring values that would cross it, so the order of assignments
 * matters. Values round-trip through named serialization entries, and defaults from Initialize
 * fill any entry that is absent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta {
  [Serializable]
  public partial class CDmvtBlobFilter : CDmvtFilterRoi {
    private uint mAreaLower;

    private uint mAreaUpper;

    private byte mGrayLower;

    private byte mGrayUpper;

    private byte mNewGrayValue;

    private bool mFindWhite;

    /// <summary>
    /// Defaults are area 0 to 9999999, gray 0 to 255 (the full byte range), replacement value 128
    /// and white selected. The deserializing constructor runs this first so that missing entries
    /// keep these values.
    /// </summary>
    private void Initialize() {
      mFindWhite = true;
      mAreaUpper = 9999999;
      mAreaLower = 0;
      mGrayUpper = byte.MaxValue;
      mGrayLower = 0;
      mNewGrayValue = 128;
    }

    public CDmvtBlobFilter() {
      try {
        Initialize();
      } catch {
        base.Dispose(true);
        throw;
      }
    }

    protected CDmvtBlobFilter(SerializationInfo info, StreamingContext context) {
      try {
        List<string> _serializeInfo = CloneSerializeInfo(info);
        Initialize();
        if (_serializeInfo != null) {
          if (_serializeInfo.IndexOf("FindWhite") > -1) {
            bool _value = mFindWhite;
            FindWhite = (bool)info.GetValue("FindWhite", _value.GetType());
          }
          // Upper bounds are restored before lower bounds. AreaUpper always passes its check
          // against the default lower bound 0, and AreaLower is then checked against the restored
          // upper. In the reverse order, a saved range of 10000000..20000000 would lose its lower
          // bound, because 10000000 exceeds the default upper 9999999.
          if (_serializeInfo.IndexOf("AreaUpper") > -1) {
            uint _value = mAreaUpper;
            AreaUpper = (uint)info.GetValue("AreaUpper", _value.GetType());
          }
          if (_serializeInfo.IndexOf("AreaLower") > -1) {
            uint _value = mAreaLower;
            AreaLower = (uint)info.GetValue("AreaLower", _value.GetType());
          }
          if (_serializeInfo.IndexOf("GrayUpper") > -1) {
            byte _value = mGrayUpper;
            GrayUpper = (byte)info.GetValue("GrayUpper", _value.GetType());
          }
          if (_serializeInfo.IndexOf("GrayLower") > -1) {
            byte _value = mGrayLower;
            GrayLower = (byte)info.GetValue("GrayLower", _value.GetType());
          }
          if (_serializeInfo.IndexOf("NewGrayValue") > -1) {
            byte _value = mNewGrayValue;
            NewGrayValue = (byte)info.GetValue("NewGrayValue", _value.GetType());
          }
          DeSerializeAlgoBaseData(info, context);
          IDisposable _disposable = _serializeInfo as IDisposable;
          if (_disposable != null) {
            _disposable.Dispose();
          }
        }
      } catch {
        base.Dispose(true);
        throw;
      }
    }

    /// <summary>
    /// Writes the same six names the deserializing constructor looks for, then the base data. A
    /// null info writes nothing.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      if (info != null) {
        info.AddValue("FindWhite", FindWhite);
        info.AddValue("AreaUpper", AreaUpper);
        info.AddValue("AreaLower", AreaLower);
        info.AddValue("GrayUpper", GrayUpper);
        info.AddValue("GrayLower", GrayLower);
        info.AddValue("NewGrayValue", NewGrayValue);
        SerializeAlgoBaseData(info, context);
      }
    }

    public bool FindWhite {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return mFindWhite;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        mFindWhite = value;
        OnPropertyChanged("FindWhite");
      }
    }

    public uint AreaLower {
      get {
        return mAreaLower;
      }
      // A value above the current upper bound is dropped with no exception and no change
      // notification. To move 0..100 to 200..300, set AreaUpper to 300 before setting AreaLower to
      // 200.
      set {
        if (value <= mAreaUpper) {
          mAreaLower = value;
          OnPropertyChanged("AreaLower");
        }
      }
    }

    public uint AreaUpper {
      get {
        return mAreaUpper;
      }
      set {
        if (value >= mAreaLower) {
          mAreaUpper = value;
          OnPropertyChanged("AreaUpper");
        }
      }
    }

    public byte GrayLower {
      get {
        return mGrayLower;
      }
      set {
        if (value <= mGrayUpper) {
          mGrayLower = value;
          OnPropertyChanged("GrayLower");
        }
      }
    }

    public byte GrayUpper {
      get {
        return mGrayUpper;
      }
      set {
        // This follows the same rule as the area bounds: a value below GrayLower is ignored.
        if (value >= mGrayLower) {
          mGrayUpper = value;
          OnPropertyChanged("GrayUpper");
        }
      }
    }

    public byte NewGrayValue {
      get {
        return mNewGrayValue;
      }
      set {
        mNewGrayValue = value;
        OnPropertyChanged("NewGrayValue");
      }
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      // The class holds no resources of its own, so disposal passes straight to the base with the
      // same flag.
      if (disposing) {
        try {
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }
  }
}
