/*
 * Keeps a list of model regions, a gray mask image drawn from them and a validity flag. Both the
 * list and the mask are excluded from automatic serialization. SerializeModelBaseData writes the
 * regions and only the mask's size, and DeSerializeModelBaseData re-adds the regions and redraws
 * the mask at that size. Adding or clearing regions discards the mask, so PrepareModelMaskImage
 * must run again before CloneModelMaskImage returns anything. Stored regions are disposed on clear
 * or dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta {
  [Serializable]
  public class CDmvtModelBase : CDmvtAlgoBase {
    private bool mModelIsvalid;

    [NonSerializedAttribute]
    private List<CDmvtRoi> mModelRoiList;

    [NonSerializedAttribute]
    private CDmvtImage mModelMaskImage;

    private void ReleaseModelMaskImage() {
      CDmvtImage _model_mask_image = mModelMaskImage;
      if (_model_mask_image != null) {
        _model_mask_image.Dispose();
      }
      mModelMaskImage = null;
    }

    /// <summary>
    /// Disposes every non-null region in the list. The caller still holds the list reference and
    /// must null it when it is the stored one.
    /// </summary>
    private void ReleaseModelROI(List<CDmvtRoi> rois) {
      if (rois != null ) {
        for (int i = 0; i < rois.Count; i ++) {
          IDisposable _item = rois[i];
          if (_item != null) {
            _item.Dispose();
          }
        }
        IDisposable _disposable = rois as IDisposable;
        if (_disposable != null) {
          _disposable.Dispose();
        }
      }
    }

    /// <summary>
    /// Discards the old mask, then, for positive w and h, creates a w-by-h gray image and draws the
    /// cloned regions onto it through a transform set to SAME_SRC. Returns false when w or h is not
    /// positive, when the image cannot be generated, or when drawing fails. The cloned list is
    /// disposed afterwards.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal bool PrepareModelMaskImage(int w, int h) {
      CDmvtRigidTrans _trans = null;
      ReleaseModelMaskImage();
      bool _success = false;
      List<CDmvtRoi> _ref_rois = CloneModelROI();
      if (w > 0 && h > 0) {
        CDmvtImage _mask_image = new CDmvtImage();
        mModelMaskImage = _mask_image;
        if (_mask_image.GenerateImage(w, h, CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY)) {
          _trans = new CDmvtRigidTrans();
          _trans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0F, 0F, 0F, 0F, 0F);
          _success = DrawMask(mModelMaskImage, _trans, _ref_rois);
        }
      }
      if (_trans != null) {
        _trans.Dispose();
      }
      ReleaseModelROI(_ref_rois);
      return _success;
    }

    /// <summary>
    /// Writes ModelMaskWidth and ModelMaskHeight (0 when no mask exists), ModelRoiListCount, and
    /// each region under Model_ROI_0, Model_ROI_1 and so on.
    /// </summary>
    internal void SerializeModelBaseData(SerializationInfo info, StreamingContext context) {
      if (info != null) {
        CDmvtImage _model_mask_image = mModelMaskImage;
        if (_model_mask_image != null) {
          info.AddValue("ModelMaskWidth", _model_mask_image.Width);
          info.AddValue("ModelMaskHeight", mModelMaskImage.Height);
        } else {
          info.AddValue("ModelMaskWidth", 0);
          info.AddValue("ModelMaskHeight", 0);
        }
        List<CDmvtRoi> _model_roi_list = mModelRoiList;
        if (_model_roi_list != null) {
          info.AddValue("ModelRoiListCount", _model_roi_list.Count);
          for (int i = 0; i < mModelRoiList.Count; i ++) {
            info.AddValue("Model_ROI_" + Convert.ToString(i), mModelRoiList[i], mModelRoiList[i].GetType());
          }
        } else {
          info.AddValue("ModelRoiListCount", 0);
        }
      }
    }

    /// <summary>
    /// Each entry is read only if present, with 0 as the fallback. Regions are appended to the
    /// current list through AddModelROI rather than replacing it, and a missing Model_ROI_i is
    /// skipped. A saved size of 0 leaves no mask, and the false result of that redraw is ignored.
    /// </summary>
    internal void DeSerializeModelBaseData(SerializationInfo info, StreamingContext context) {
      List<CDmvtRoi> _new_roi_list = new List<CDmvtRoi>();
      CDmvtRoi _test_roi;
      List<string> _serializeInfo = CloneSerializeInfo(info);
      int _cols;
      int _rows;
      int _roi_count;
      _cols = 0;
      _rows = 0;
      _roi_count = 0;
      // This region only supplies the type for GetValue and is disposed afterwards.
      _test_roi = new CDmvtRoi();
      if (_test_roi != null) {
        if (_serializeInfo != null) {
          if (_serializeInfo.IndexOf("ModelMaskWidth") > -1) {
            int _value = 0;
            _cols = (int)info.GetValue("ModelMaskWidth", _value.GetType());
          }
          if (_serializeInfo.IndexOf("ModelMaskHeight") > -1) {
            int _value = 0;
            _rows = (int)info.GetValue("ModelMaskHeight", _value.GetType());
          }
          if (_serializeInfo.IndexOf("ModelRoiListCount") > -1) {
            int _value = 0;
            _roi_count = (int)info.GetValue("ModelRoiListCount", _value.GetType());
          }
          for (int i = 0; i < _roi_count; i ++) {
            if (_serializeInfo.IndexOf("Model_ROI_" + Convert.ToString(i)) > -1) {
              AddModelROI(info.GetValue("Model_ROI_" + Convert.ToString(i), _test_roi.GetType()) as CDmvtRoi);
            }
          }
          PrepareModelMaskImage(_cols, _rows);
        }
        _test_roi.Dispose();
      }
      if (_serializeInfo != null) {
        IDisposable _disposable = _serializeInfo as IDisposable;
        if (_disposable != null) {
          _disposable.Dispose();
        }
      }
    }

    /// <summary>
    /// Unions the region boxes under trans, with inclusive maxima. For example, a region at x 10
    /// with width 20 ends at 29, and with a second at x 5 with width 10, the result is x 5 and
    /// width 29 - 5 + 1 = 25. Returns false with zeros when trans or the cloned list is null. If no
    /// region reports a box, it still returns true, with x and y at 99999 and width and height at
    /// 199999 from the sentinels.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal bool GetModelBBox(CDmvtRigidTrans trans, ref int out_x, ref int out_y, ref int out_w, ref int out_h) {
      List<CDmvtRoi> _roi_list;
      _roi_list = null;
      int _min_x = 0;
      int _min_y = 0;
      int _max_x = 0;
      int _max_y = 0;
      int _width = 0;
      int _height = 0;
      bool _success;
      int _union_min_x = 99999;
      int _union_min_y = 99999;
      int _union_max_x = -99999;
      int _union_max_y = -99999;
      _roi_list = CloneModelROI();
      out_x = 0;
      out_y = 0;
      out_w = 0;
      out_h = 0;
      if (trans != null && _roi_list != null) {
        _success = true;
        for (int i = 0; i < _roi_list.Count; i ++) {
          if (_roi_list[i] != null && _roi_list[i].GetBoundaryBox(trans, out _min_x, out _min_y, out _width, out _height)) {
            if (_min_x < _union_min_x) {
              _union_min_x = _min_x;
            }
            if (_min_y < _union_min_y) {
              _union_min_y = _min_y;
            }
            _max_x = _width + _min_x - 1;
            if (_max_x >= _union_max_x) {
              _union_max_x = _max_x;
            }
            _max_y = _height + _min_y - 1;
            if (_max_y >= _union_max_y) {
              _union_max_y = _max_y;
            }
          }
        }
        out_x = _union_min_x;
        out_y = _union_min_y;
        out_w = Math.Abs(_union_max_x - _union_min_x) + 1;
        out_h = Math.Abs(_union_max_y - _union_min_y) + 1;
      } else {
        _success = false;
      }
      ReleaseModelROI(_roi_list);
      return _success;
    }

    public CDmvtModelBase() {
      try {
        mModelIsvalid = false;
        mModelRoiList = null;
        mModelMaskImage = null;
      } catch {
        base.Dispose(true);
        throw;
      }
    }

    /// <summary>
    /// Writes only the base data; model regions are written only by SerializeModelBaseData.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    public bool ModelIsValid {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return mModelIsvalid;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      protected set {
        mModelIsvalid = value;
        OnPropertyChanged("ModelIsValid");
      }
    }

    /// <summary>
    /// True only when the model is flagged valid and PrepareExecuteIsReady also returns true.
    /// </summary>
    public virtual bool IsReadyExecute {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        if (ModelIsValid && PrepareExecuteIsReady()) {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// ModelIsValid is left unchanged.
    /// </summary>
    public void ClearModelROI() {
      ReleaseModelMaskImage();
      ReleaseModelROI(mModelRoiList);
      mModelRoiList = null;
    }

    public List<CDmvtRoi> CloneModelROI() {
      return Clone(mModelRoiList);
    }

    /// <summary>
    /// Discards the mask on every call, even for a null roi. A non-null roi is stored as is and
    /// later disposed by ClearModelROI or Dispose, so the caller must not dispose it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool AddModelROI(CDmvtRoi roi) {
      ReleaseModelMaskImage();
      if (mModelRoiList == null) {
        mModelRoiList = new List<CDmvtRoi>();
      }
      if (roi != null) {
        List<CDmvtRoi> _model_roi_list = mModelRoiList;
        if (_model_roi_list != null) {
          _model_roi_list.Add(roi);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns null when no mask has been prepared since the last region change.
    /// </summary>
    public CDmvtImage CloneModelMaskImage() {
      CDmvtImage _model_mask_image = mModelMaskImage;
      if (_model_mask_image != null) {
        return _model_mask_image.Clone();
      }
      return null;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      // Clearing the valid flag raises a change notification before the base is disposed.
      if (disposing) {
        try {
          ReleaseModelMaskImage();
          ReleaseModelROI(mModelRoiList);
          ModelIsValid = false;
          mModelRoiList = null;
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }
  }
}
