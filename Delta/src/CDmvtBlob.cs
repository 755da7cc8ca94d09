/*
 * Configures and runs a native blob-analysis engine through unmanaged handles, then reads back
 * per-blob measurements. Properties write gray, area, perimeter, roundness, major-axis and hole
 * limits and several flags into the native parameter handle. Each writes through a Module1 call
 * and raises a property-changed event only when the write succeeds. Both public Execute overloads
 * prepare the shared mTrans transform, build a mask and bounding box, and pass the work to the
 * three-argument Execute. GetElem then builds CDmvtBlobElem objects by querying one element index
 * at a time. Serialization stores the native parameters as a byte blob, and Dispose(true) frees
 * every native handle through CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Delta
{
    [Serializable]
    public partial class CDmvtBlob : CDmvtAlgoBase
    {
        /// <summary>
        /// Native bounding-box handle. CleanUp frees it with dmvtBBoxFree and then nulls the field,
        /// so a second CleanUp skips it. It is NonSerialized because a raw pointer has no meaning
        /// in another process; only the parameter blob written by GetObjectData survives
        /// serialization.
        /// </summary>
        [NonSerialized]
        unsafe private void* mBbox = null;
        /// <summary>
        /// Native parameter handle that every setter writes to. The Set* helpers that check it
        /// return false without calling native code while it is null. CleanUp frees it with
        /// dmvtBlobParamFree.
        /// </summary>
        [NonSerialized]
        unsafe private void* mParam = null;
        /// <summary>
        /// Native result handle. DrawRegionToImage reads it and refuses to draw while it is null.
        /// CleanUp frees it with dmvtBlobOutputFree.
        /// </summary>
        [NonSerialized]
        unsafe private void* mOutput = null;
        /// <summary>
        /// Transform reused by both public Execute overloads, which reset its reference source on
        /// every call and return false while it is null. CleanUp disposes it.
        /// </summary>
        [NonSerialized]
        private CDmvtRigidTrans mTrans = null;
        /// <summary>
        /// Writes the fill-hole flag as 1 or 0 and then sets the label-image flag to the same
        /// value, so turning hole filling on or off also turns label images on or off. Returns
        /// false with nothing written when mParam is null. The native return value is not
        /// inspected, so true only means the handle existed.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetFillHoleFlag(
          [MarshalAsAttribute(UnmanagedType.U1)]bool flag)
        {
            void *param = mParam;
            if (param == null)
                return false;
            if (flag)
                Module1.dmvtBlobParamSetFillHoleFlag(param, 1);
            else
                Module1.dmvtBlobParamSetFillHoleFlag(param, 0);
            // This runs after the fill-hole write, so the label flag always ends up matching the
            // last FillHole value, overriding any earlier StoringBlobElemImage setting.
            SetLabelImageFlag(flag);
            return true;
        }
        /// <summary>
        /// Maps the bool to 1 or 0 for the native call. Like the other checked setters, a null
        /// mParam gives false and true means only that the call was made.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetLabelImageFlag(
          [MarshalAsAttribute(UnmanagedType.U1)]bool flag)
        {
            void *param = mParam;
            if (param == null)
                return false;
            if (flag)
                Module1.dmvtBlobParamSetLabelImageFlag(param, 1);
            else
                Module1.dmvtBlobParamSetLabelImageFlag(param, 0);
            return true;
        }
        /// <summary>
        /// Every private per-element getter follows this shape: read the count, reject any idx
        /// outside [0, count), fill a temporary CDmvtBlobOutput through GetOutputElem, read one
        /// value, then dispose. For example, with count 3, idx 3 fails the check and returns false
        /// without allocating anything. Here the result is the flag itself, so false means either
        /// "not in boundary" or "lookup failed".
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetBlobInBoundaryFlag(int idx)
        {
            int count = GetElemSize();
            bool result = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                result = GetOutputElem(idx, output);
                if (result)
                    result = output.GetBlobInBoundaryFlag();
            }
            // The temporary output is disposed whether or not GetOutputElem succeeded. It is null
            // only when the index check rejected idx.
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return result;
        }
        /// <summary>
        /// Returns whether element idx was found. area is written only when it was, so after a
        /// false result the caller's value is left as it was.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetElemArea(int idx, ref int area)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetArea(ref area);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Same lookup as GetElemArea. value is written only when the element is found.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetElemPerimeter(int idx, ref int value)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetPerimeter(ref value);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Same lookup. The roundness goes into value only on success.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetElemRoundness(int idx, ref float value)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetRoundness(ref value);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Same lookup. x and y are both written only when the element is found.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetElemCenter(int idx, ref float x, ref float y)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetElemCenter(ref x, ref y);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Same lookup. value receives the major-axis length only when the element is found.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetElemMajorAxisLen(int idx, ref float value)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetMajorAxisLen(ref value);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Same lookup. value receives the major-axis angle only when the element is found.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetElemMajorAxisAngle(int idx, ref float value)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetMajorAxisAngle(ref value);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Passes both bounds through without checking them. The RoundnessLower and RoundnessUpper
        /// setters are what keep lower at or below upper.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetRoundnessRange(double lower, double upper)
        {
            void *param = mParam;
            if (param == null)
                return false;
            Module1.dmvtBlobParamSetRoundnessRange(param, lower, upper);
            return true;
        }
        /// <summary>
        /// The managed enum is cast to the native enum by its numeric value, so the two enums must
        /// keep matching numbers.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetSortCriteria(DMVT_ALGO_BLOB_SORT_TYPE type)
        {
            void *param = mParam;
            if (param == null)
                return false;
            Module1.dmvtBlobParamSetSortCriteria(param, (en_DMVT_BLOB_SORT_TYPE)type);
            return true;
        }
        /// <summary>
        /// Passes mParam straight to the native call and reports success only when that call
        /// returns 1, rather than when the handle merely exists.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetObjectType(DMVT_ALGO_BLOB_OBJECT_TYPE type)
        {
            return Module1.dmvtBlobParamSetColor(mParam, (en_DMVT_BLOB_FIND_OBJECT_TYPE)type) == 1;
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetMajorAxisLenRange(double lower, double upper)
        {
            void *param = mParam;
            if (param == null)
                return false;
            Module1.dmvtBlobParamSetMajorAxisLengthRange(param, lower, upper);
            return true;
        }
        /// <summary>
        /// Allocates a native buffer of GetParamSerializingLen bytes, lets dmvtBlobParamSerializing
        /// fill it, and copies exactly that many bytes into output. output must hold at least that
        /// many bytes; GetObjectData sizes it from the same length. The copy runs even when the
        /// native call does not return 1, but the method returns true only for 1.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool ParamSerializing(byte[] output)
        {
            sbyte *buffer = null;
            int paramSerializingLen = GetParamSerializingLen();
            bool serialized = false;
            IntPtr hglobal = IntPtr.Zero;
            if (output != null && paramSerializingLen > 0)
            {
                hglobal = Module1.wi((uint)paramSerializingLen);
                if (hglobal != IntPtr.Zero)
                {
                    buffer = (sbyte*)hglobal.ToPointer();
                    if (buffer != null)
                    {
                        serialized = Module1.dmvtBlobParamSerializing(mParam, buffer) == 1;
                        IntPtr pv = new IntPtr(buffer);
                        Marshal.Copy(pv, output, 0, paramSerializingLen);
                    }
                }
            }
            // The buffer from Module1.wi is released here with FreeHGlobal on every path that
            // obtained a non-zero pointer.
            if (hglobal != IntPtr.Zero)
                Marshal.FreeHGlobal(hglobal);
            return serialized;
        }
        /// <summary>
        /// Writes the hole-area limits unchecked. HoleAreaLower and HoleAreaUpper keep them
        /// ordered.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetHoleThresh(uint lower, uint upper)
        {
            void *param = mParam;
            if (param == null)
                return false;
            Module1.dmvtBlobParamSetHoleThreshold(param, lower, upper);
            return true;
        }
        /// <summary>
        /// Writes the area limits unchecked. AreaLower and AreaUpper keep them ordered.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetAreaThresh(uint lower, uint upper)
        {
            void *param = mParam;
            if (param == null)
                return false;
            Module1.dmvtBlobParamSetAreaThresh(param, lower, upper);
            return true;
        }
        /// <summary>
        /// The bounds are bytes, so each is limited to 0–255 by type. Their ordering comes from
        /// GrayLower and GrayUpper.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetGrayThresh(byte lower, byte upper)
        {
            void *param = mParam;
            if (param == null)
                return false;
            Module1.dmvtBlobParamSetGrayThresh(param, lower, upper);
            return true;
        }
        /// <summary>
        /// Writes the perimeter limits unchecked. PerimeterLower and PerimeterUpper keep them
        /// ordered.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetPerimeterRange(uint lower, uint upper)
        {
            void *param = mParam;
            if (param == null)
                return false;
            Module1.dmvtBlobParamSetPerimeterRange(param, lower, upper);
            return true;
        }
        /// <summary>
        /// Builds a DIFFERENCE_SRC transform from separate transforms: X offset from dx, Y offset
        /// from dy, angle from dtheta, and a rotation centre from cx and cy or the search ROI. It
        /// then runs the same mask, bounding-box and ROI pipeline as the two-argument overload. cx
        /// and cy are optional; the other inputs and mTrans are required, and a missing one returns
        /// false before anything is changed.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            float x = 0.0f;
            float y = 0.0f;
            float centerX = 0.0f;
            float centerY = 0.0f;
            float angle = 0.0f;
            List<CDmvtRoi> roiList = null;
            if (dx == null || dy == null || gray == null || mTrans == null || dtheta == null)
                return false;
            // The search ROI centre is the default. cx replaces only the X coordinate and cy only
            // the Y coordinate. For example, an ROI centre of (100, 50) with cx giving (30, 80)
            // and cy null yields the centre (30, 50).
            GetSearchROICenter(ref centerX, ref centerY);
            if (cx != null)
            {
                // A DIFFERENCE_SRC transform contributes its ROI centre; any other mode
                // contributes its rotate centre.
                if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    cx.GetRoiCenter(out x, out y);
                else
                    cx.GetRotateCenter(out x, out y);
                centerX = x;
            }
            if (cy != null)
            {
                if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    cy.GetRoiCenter(out x, out y);
                else
                    cy.GetRotateCenter(out x, out y);
                centerY = y;
            }
            // Each GetOffset call fills all three outputs, but only one is kept per transform: X
            // from dx, Y from dy, and the angle from dtheta. For example, dx giving (3, 9,
            // 1), dy giving (7, 2, 5) and dtheta giving (4, 6, 0.5) produce the offset (3, 2) with
            // angle 0.5.
            dx.GetOffset(out x, out y, out angle);
            float rotatePointOffsetX = x;
            dy.GetOffset(out x, out y, out angle);
            float rotatePointOffsetY = y;
            dtheta.GetOffset(out x, out y, out angle);
            // mTrans is configured before GetMaskHandle and GetBBox receive it, so both see this
            // call's offsets and centre rather than those of the previous call.
            mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, rotatePointOffsetX, rotatePointOffsetY, angle, centerX, centerY);
            CDmvtImage maskHandle = GetMaskHandle(gray, mTrans);
            int bx = 0;
            int by = 0;
            int bw = 0;
            int bh = 0;
            bool ok;
            // The box values are narrowed to short. Anything outside −32768 to 32767 wraps; for
            // example, a width of 40000 becomes −25536.
            if (GetBBox(mTrans, ref bx, ref by, ref bw, ref bh))
                ok = SetBBox((short)bx, (short)by, (short)bw, (short)bh);
            else
                ok = false;
            // ok carries failure forward, so each later stage runs only if every earlier one
            // succeeded.
            if (maskHandle != null && ok)
                roiList = GetSearchRoiHandle();
            else
                ok = false;
            // An empty ROI list gives false through short-circuiting, and the inner Execute is not
            // called.
            if (roiList != null && ok)
                ok = roiList.Count > 0 && Execute(gray, maskHandle, mTrans);
            return ok;
        }
        /// <summary>
        /// With in_trans, mTrans is set up by SetRigidTrans and a failure there aborts. Without it,
        /// mTrans is reset to SAME_SRC with zero offsets, zero angle and a zero centre. Either way
        /// the same mask, box and ROI stages follow as in the six-argument overload.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            List<CDmvtRoi> roiList = null;
            CDmvtRigidTrans rigidTrans;
            if (gray == null)
                return false;
            CDmvtRigidTrans mTrans = this.mTrans;
            if (mTrans == null)
                return false;
            if (in_trans != null)
            {
                if (!SetRigidTrans(in_trans, mTrans))
                    return false;
                rigidTrans = this.mTrans;
            }
            else
            {
                // Resetting here means a null in_trans never reuses the offsets left by an earlier
                // call.
                mTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
                rigidTrans = this.mTrans;
            }
            CDmvtImage maskHandle = GetMaskHandle(gray, rigidTrans);
            int bx = 0;
            int by = 0;
            int bw = 0;
            int bh = 0;
            bool ok;
            if (GetBBox(rigidTrans, ref bx, ref by, ref bw, ref bh))
                ok = SetBBox((short)bx, (short)by, (short)bw, (short)bh);
            else
                ok = false;
            if (maskHandle != null && ok)
                roiList = GetSearchRoiHandle();
            else
                ok = false;
            if (roiList != null && ok)
                ok = roiList.Count > 0 && Execute(gray, maskHandle, rigidTrans);
            return ok;
        }
        /// <summary>
        /// Same lookup pattern. The four box values are written only when the element is found.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetElemBBox(int idx, ref uint bx, ref uint by, ref uint bw, ref uint bh)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetElemBBox(ref bx, ref by, ref bw, ref bh);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Same lookup pattern. All five outputs are written only when the element is found.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool GetMinAreaRectInformation(int idx, ref float x, ref float y, ref float angle, ref float lengthside, ref float shortside)
        {
            int count = GetElemSize();
            bool found = false;
            CDmvtBlobOutput output = null;
            if (count > 0 && idx >= 0 && idx < count)
            {
                output = new CDmvtBlobOutput();
                found = GetOutputElem(idx, output);
                if (found)
                    output.GetMinAreaRectInformation(ref x, ref y, ref angle, ref lengthside, ref shortside);
            }
            if (output != null)
            {
                IDisposable disposable = output as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return found;
        }
        /// <summary>
        /// Initialize runs inside try. If it throws, constructed is still false, so the finally
        /// block releases base resources before the exception leaves the constructor.
        /// </summary>
        public CDmvtBlob()
        {
            bool constructed = false;
            try
            {
                Initialize();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }
        /// <summary>
        /// Rebuilds the object from the entries written by GetObjectData. Initialize runs first so
        /// the parameters have a native target when they are restored. Names are checked against
        /// the CloneSerializeInfo list before each read, because SerializationInfo.GetValue throws
        /// for a missing name. If any step throws, Dispose(true) frees whatever Initialize created.
        /// </summary>
        protected CDmvtBlob(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            bool constructed = false;
            try
            {
                List<string> list = CloneSerializeInfo(info);
                int len = 0;
                byte[] buf = null;
                // This empty array is used only for its type in the GetValue call.
                byte[] Parameters = new byte[0];
                Initialize();
                if (list != null)
                {
                    if (list.IndexOf("ParameterLen") > -1)
                    {
                        len = (int)info.GetValue("ParameterLen", len.GetType());
                        // Parameters is read only when ParameterLen is positive, matching
                        // GetObjectData, which writes the blob only in that case.
                        if (len > 0)
                        {
                            if (list.IndexOf("Parameters") > -1)
                                buf = info.GetValue("Parameters", Parameters.GetType()) as byte[];
                            if (buf != null)
                                ParamDeSerializing(len, buf);
                        }
                    }
                    // Base data is restored only when the name list was available. A null list
                    // skips both the parameters and the base data.
                    DeSerializeAlgoBaseData(info, context);
                    IDisposable disposable = list as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Dispose(true);
            }
        }
        /// <summary>
        /// Always writes ParameterLen, with 0 when there is nothing to store. The Parameters blob
        /// is written only for a positive length, and base-class data follows. A failed native
        /// serialization throws SerializationException rather than storing a partial blob. A null
        /// info returns without writing anything.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                return;
            int paramSerializingLen = GetParamSerializingLen();
            if (paramSerializingLen > 0)
            {
                info.AddValue("ParameterLen", paramSerializingLen);
                byte[] output = new byte[paramSerializingLen];
                if (output != null)
                {
                    if (!ParamSerializing(output))
                        throw new System.Runtime.Serialization.SerializationException("the parameters cannot be serialized");
                    info.AddValue("Parameters", output, output.GetType());
                }
            }
            else
                info.AddValue("ParameterLen", 0);
            SerializeAlgoBaseData(info, context);
        }
        /// <summary>
        /// The getter starts from 0 and 255, passed by reference, and returns whatever lower holds
        /// after GetGrayThresh. The setter clamps the value to the current upper bound and allows
        /// equality: with upper 200, setting 230 stores 200. The event is raised only when the
        /// write succeeds.
        /// </summary>
        public byte GrayLower
        {
            get
            {
                byte lower = 0;
                byte upper = byte.MaxValue;
                GetGrayThresh(ref lower, ref upper);
                return lower;
            }
            set
            {
                byte upper = byte.MaxValue;
                byte lower = 0;
                GetGrayThresh(ref lower, ref upper);
                byte newLower = value <= upper ? value : upper;
                if (!SetGrayThresh(newLower, upper))
                    return;
                OnPropertyChanged("GrayLower");
            }
        }
        /// <summary>
        /// The setter clamps the value up to the current lower bound: with lower 40, setting 10
        /// stores 40. Equal bounds are allowed.
        /// </summary>
        public byte GrayUpper
        {
            get
            {
                byte upper = byte.MaxValue;
                byte lower = 0;
                GetGrayThresh(ref lower, ref upper);
                return upper;
            }
            set
            {
                byte lower = 0;
                byte upper = byte.MaxValue;
                GetGrayThresh(ref lower, ref upper);
                byte newUpper = value >= lower ? value : lower;
                if (!SetGrayThresh(lower, newUpper))
                    return;
                OnPropertyChanged("GrayUpper");
            }
        }
        /// <summary>
        /// The getter starts from 0 and 999999 and returns lower as left by GetAreaThresh. The
        /// setter caps the value at the current upper bound: with upper 5000, setting 8000 stores
        /// 5000.
        /// </summary>
        public uint AreaLower
        {
            get
            {
                uint lower = 0;
                uint upper = 999999U;
                GetAreaThresh(ref lower, ref upper);
                return lower;
            }
            set
            {
                uint upper = 999999U;
                uint lower = 0;
                GetAreaThresh(ref lower, ref upper);
                uint newLower = value < upper ? value : upper;
                if (!SetAreaThresh(newLower, upper))
                    return;
                OnPropertyChanged("AreaLower");
            }
        }
        /// <summary>
        /// The setter raises the value to at least the current lower bound: with lower 100, setting
        /// 20 stores 100.
        /// </summary>
        public uint AreaUpper
        {
            get
            {
                uint upper = 999999U;
                uint lower = 0;
                GetAreaThresh(ref lower, ref upper);
                return upper;
            }
            set
            {
                uint lower = 0;
                uint upper = 999999U;
                GetAreaThresh(ref lower, ref upper);
                uint newUpper = value > lower ? value : lower;
                if (!SetAreaThresh(lower, newUpper))
                    return;
                OnPropertyChanged("AreaUpper");
            }
        }
        /// <summary>
        /// The native result is cast straight to the managed enum, so both enums must share numeric
        /// values.
        /// </summary>
        public DMVT_ALGO_BLOB_OBJECT_TYPE ObjectType
        {
            get
            {
                return (DMVT_ALGO_BLOB_OBJECT_TYPE)GetObjectType();
            }
            set
            {
                if (!SetObjectType(value))
                    return;
                OnPropertyChanged("ObjectType");
            }
        }
        /// <summary>
        /// Write-only. The event fires only when the native setter returns 1; any other result is
        /// ignored silently.
        /// </summary>
        public unsafe bool MinAreaRectMaskImage
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetDrawMinAreaRectMaskFlag(mParam, value ? 1 : 0) != 1)
                    return;
                OnPropertyChanged("MinAreaRectMaskImage");
            }
        }
        /// <summary>
        /// Write-only. The event fires only when the native setter returns 1.
        /// </summary>
        public unsafe bool EightNeighborConnecting
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetEightNeighborFlag(mParam, value ? 1 : 0) != 1)
                    return;
                OnPropertyChanged("EightNeighborConnecting");
            }
        }
        /// <summary>
        /// Write-only. The event fires only when the native setter returns 1.
        /// </summary>
        public unsafe bool MinAreaRectBinaryImage
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetDrawMinAreaRectBinaryImageFlag(mParam, value ? 1 : 0) != 1)
                    return;
                OnPropertyChanged("MinAreaRectBinaryImage");
            }
        }
        /// <summary>
        /// Both directions cast by numeric value between the managed and native sort enums.
        /// </summary>
        public DMVT_ALGO_BLOB_SORT_TYPE SortCriteria
        {
            get
            {
                return (DMVT_ALGO_BLOB_SORT_TYPE)GetSortCriteria();
            }
            set
            {
                if (!SetSortCriteria(value))
                    return;
                OnPropertyChanged("SortCriteria");
            }
        }
        /// <summary>
        /// The getter starts from 0 and 100 and returns lower as left by GetRoundnessRange. The
        /// setter caps the value at the current upper bound: with upper 80, setting 95 stores 80.
        /// </summary>
        public double RoundnessLower
        {
            get
            {
                double lower = 0.0;
                double upper = 100.0;
                GetRoundnessRange(ref lower, ref upper);
                return lower;
            }
            set
            {
                double upper = 100.0;
                double lower = 0.0;
                GetRoundnessRange(ref lower, ref upper);
                double newLower = value < upper ? value : upper;
                if (!SetRoundnessRange(newLower, upper))
                    return;
                OnPropertyChanged("RoundnessLower");
            }
        }
        /// <summary>
        /// The setter raises the value to at least the current lower bound: with lower 30, setting
        /// 10 stores 30.
        /// </summary>
        public double RoundnessUpper
        {
            get
            {
                double upper = 100.0;
                double lower = 0.0;
                GetRoundnessRange(ref lower, ref upper);
                return upper;
            }
            set
            {
                double lower = 0.0;
                double upper = 100.0;
                GetRoundnessRange(ref lower, ref upper);
                double newUpper = value > lower ? value : lower;
                if (!SetRoundnessRange(lower, newUpper))
                    return;
                OnPropertyChanged("RoundnessUpper");
            }
        }
        /// <summary>
        /// The getter starts from 0 and 999999 and returns lower as left by GetMajorAxisLenRange.
        /// The setter caps the value at the current upper bound: with upper 50, setting 75 stores
        /// 50.
        /// </summary>
        public double MajorAxisLower
        {
            get
            {
                double lower = 0.0;
                double upper = 999999.0;
                GetMajorAxisLenRange(ref lower, ref upper);
                return lower;
            }
            set
            {
                double upper = 999999.0;
                double lower = 0.0;
                GetMajorAxisLenRange(ref lower, ref upper);
                double newLower = value < upper ? value : upper;
                if (!SetMajorAxisLenRange(newLower, upper))
                    return;
                OnPropertyChanged("MajorAxisLower");
            }
        }
        /// <summary>
        /// The setter raises the value to at least the current lower bound: with lower 12.5,
        /// setting 4 stores 12.5.
        /// </summary>
        public double MajorAxisUpper
        {
            get
            {
                double upper = 999999.0;
                double lower = 0.0;
                GetMajorAxisLenRange(ref lower, ref upper);
                return upper;
            }
            set
            {
                double lower = 0.0;
                double upper = 999999.0;
                GetMajorAxisLenRange(ref lower, ref upper);
                double newUpper = value > lower ? value : lower;
                if (!SetMajorAxisLenRange(lower, newUpper))
                    return;
                OnPropertyChanged("MajorAxisUpper");
            }
        }
        /// <summary>
        /// The setter caps the value at the current upper bound: with upper 400, setting 900 stores
        /// 400.
        /// </summary>
        public uint PerimeterLower
        {
            get
            {
                uint lower = 0;
                uint upper = 999999U;
                GetPerimeterRange(ref lower, ref upper);
                return lower;
            }
            set
            {
                uint upper = 999999U;
                uint lower = 0;
                GetPerimeterRange(ref lower, ref upper);
                uint newLower = value < upper ? value : upper;
                if (!SetPerimeterRange(newLower, upper))
                    return;
                OnPropertyChanged("PerimeterLower");
            }
        }
        /// <summary>
        /// The setter raises the value to at least the current lower bound: with lower 60, setting
        /// 10 stores 60.
        /// </summary>
        public uint PerimeterUpper
        {
            get
            {
                uint upper = 999999U;
                uint lower = 0;
                GetPerimeterRange(ref lower, ref upper);
                return upper;
            }
            set
            {
                uint lower = 0;
                uint upper = 999999U;
                GetPerimeterRange(ref lower, ref upper);
                uint newUpper = value > lower ? value : lower;
                if (!SetPerimeterRange(lower, newUpper))
                    return;
                OnPropertyChanged("PerimeterUpper");
            }
        }
        /// <summary>
        /// Write-only. The value is passed through unvalidated, and the event fires only when the
        /// native setter returns 1.
        /// </summary>
        public unsafe int MinSegmentLength
        {
            set
            {
                if (Module1.dmvtBlobParamSetMinSegmentLength(mParam, value) != 1)
                    return;
                OnPropertyChanged("MinSegmentLength");
            }
        }
        /// <summary>
        /// Goes through SetFillHoleFlag, which also changes the label-image flag. Only FillHole is
        /// announced, so StoringBlobElemImage listeners are not told of that change.
        /// </summary>
        public bool FillHole
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (!SetFillHoleFlag(value))
                    return;
                OnPropertyChanged("FillHole");
            }
        }
        /// <summary>
        /// The setter caps the value at the current upper bound: with upper 300, setting 500 stores
        /// 300.
        /// </summary>
        public uint HoleAreaLower
        {
            get
            {
                uint lower = 0;
                uint upper = 999999U;
                GetHoleThresh(ref lower, ref upper);
                return lower;
            }
            set
            {
                uint upper = 999999U;
                uint lower = 0;
                GetHoleThresh(ref lower, ref upper);
                uint newLower = value < upper ? value : upper;
                if (!SetHoleThresh(newLower, upper))
                    return;
                OnPropertyChanged("HoleAreaLower");
            }
        }
        /// <summary>
        /// The setter raises the value to at least the current lower bound: with lower 25, setting
        /// 5 stores 25.
        /// </summary>
        public uint HoleAreaUpper
        {
            get
            {
                uint upper = 999999U;
                uint lower = 0;
                GetHoleThresh(ref lower, ref upper);
                return upper;
            }
            set
            {
                uint lower = 0;
                uint upper = 999999U;
                GetHoleThresh(ref lower, ref upper);
                uint newUpper = value > lower ? value : lower;
                if (!SetHoleThresh(lower, newUpper))
                    return;
                OnPropertyChanged("HoleAreaUpper");
            }
        }
        /// <summary>
        /// Write-only. The event fires only when the native setter returns 1.
        /// </summary>
        public unsafe bool CalculateMinAreaRect
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetMinAreaRectFlag(mParam, value ? 1 : 0) != 1)
                    return;
                OnPropertyChanged("CalculateMinAreaRect");
            }
        }
        /// <summary>
        /// Sets only the label-image flag. A later FillHole assignment overwrites it with the
        /// fill-hole value.
        /// </summary>
        public bool StoringBlobElemImage
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (!SetLabelImageFlag(value))
                    return;
                OnPropertyChanged("StoringBlobElemImage");
            }
        }
        /// <summary>
        /// This setter treats any nonzero native result as success, unlike the flag setters that
        /// require exactly 1.
        /// </summary>
        public unsafe bool GetBinaryImage
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetFeatureImageFlag(mParam, value ? 1 : 0) == 0)
                    return;
                OnPropertyChanged("GetBinaryImage");
            }
        }
        /// <summary>
        /// As with GetBinaryImage, any nonzero native result counts as success.
        /// </summary>
        public unsafe bool GetHistogram
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetCalcHistogramFlag(mParam, value ? 1 : 0) == 0)
                    return;
                OnPropertyChanged("GetHistogram");
            }
        }
        /// <summary>
        /// Write-only. The event fires only when the native setter returns 1.
        /// </summary>
        public unsafe bool IgnoreBoundary
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetIgnoreBoundaryFlag(mParam, value ? 1 : 0) != 1)
                    return;
                OnPropertyChanged("IgnoreBoundary");
            }
        }
        /// <summary>
        /// Write-only. The event fires only when the native setter returns 1.
        /// </summary>
        public unsafe bool UseFullAngle
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetFullAngleFlag(mParam, value ? 1 : 0) != 1)
                    return;
                OnPropertyChanged("UseFullAngle");
            }
        }
        /// <summary>
        /// Write-only. The event fires only when the native setter returns 1.
        /// </summary>
        public unsafe bool UseBinaryProcess
        {
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                if (Module1.dmvtBlobParamSetBinaryProcessFlag(mParam, value ? 1 : 0) != 1)
                    return;
                OnPropertyChanged("UseBinaryProcess");
            }
        }
        /// <summary>
        /// Always returns a new CDmvtBlobElem; for an out-of-range idx every field keeps its
        /// default. Each field comes from a separate private getter that re-checks the index and
        /// fills its own CDmvtBlobOutput, so one element costs nine GetOutputElem lookups. A failed
        /// lookup sets its fields to zero, except the minimum-area-rectangle fields, which keep
        /// their defaults.
        /// </summary>
        public CDmvtBlobElem GetElem(int idx)
        {
            float x = 0.0f;
            float y = 0.0f;
            float roundness = 0.0f;
            float angle = 0.0f;
            float lengthside = 0.0f;
            float shortside = 0.0f;
            int area = 0;
            int perimeter = 0;
            uint bx = 0;
            uint by = 0;
            uint bw = 0;
            uint bh = 0;
            CDmvtBlobElem cdmvtBlobElem = new CDmvtBlobElem();
            if (idx >= 0 && idx < GetElemSize() && GetElemSize() > 0)
            {
                if (GetElemCenter(idx, ref x, ref y))
                {
                    cdmvtBlobElem.X = x;
                    cdmvtBlobElem.Y = y;
                }
                else
                {
                    cdmvtBlobElem.X = 0.0f;
                    cdmvtBlobElem.Y = 0.0f;
                }
                if (GetElemArea(idx, ref area))
                    cdmvtBlobElem.Area = area;
                else
                    cdmvtBlobElem.Area = 0;
                if (GetElemPerimeter(idx, ref perimeter))
                    cdmvtBlobElem.Perimeter = perimeter;
                else
                    cdmvtBlobElem.Perimeter = 0;
                if (GetElemRoundness(idx, ref roundness))
                    cdmvtBlobElem.Roundness = roundness;
                else
                    cdmvtBlobElem.Roundness = 0.0f;
                // roundness is reused as scratch for the axis length and angle. Its earlier value
                // is already copied into Roundness, and a failed lookup stores 0 instead of
                // reading it.
                if (GetElemMajorAxisLen(idx, ref roundness))
                    cdmvtBlobElem.MajorAxisLength = roundness;
                else
                    cdmvtBlobElem.MajorAxisLength = 0.0f;
                if (GetElemMajorAxisAngle(idx, ref roundness))
                    cdmvtBlobElem.MajorAxisAngle = roundness;
                else
                    cdmvtBlobElem.MajorAxisAngle = 0.0f;
                if (GetElemBBox(idx, ref bx, ref by, ref bw, ref bh))
                {
                    cdmvtBlobElem.RectX = bx;
                    cdmvtBlobElem.RectY = by;
                    cdmvtBlobElem.RectW = bw;
                    cdmvtBlobElem.RectH = bh;
                }
                else
                {
                    cdmvtBlobElem.RectX = 0U;
                    cdmvtBlobElem.RectY = 0U;
                    cdmvtBlobElem.RectW = 0U;
                    cdmvtBlobElem.RectH = 0U;
                }
                // x and y are reused for the rectangle centre. This is harmless because the blob
                // centre was already copied into X and Y.
                if (GetMinAreaRectInformation(idx, ref x, ref y, ref angle, ref lengthside, ref shortside))
                {
                    cdmvtBlobElem.MinAreaRectCx = x;
                    cdmvtBlobElem.MinAreaRectCy = y;
                    cdmvtBlobElem.MinAreaRectAngle = angle;
                    cdmvtBlobElem.MinAreaRectLongSide = lengthside;
                    cdmvtBlobElem.MinAreaRectSmallSide = shortside;
                }
                // false here covers both a blob that is not in the boundary and a failed lookup.
                cdmvtBlobElem.InBoundary = GetBlobInBoundaryFlag(idx);
            }
            return cdmvtBlobElem;
        }
        /// <summary>
        /// Returns null, not an empty list, when there are no elements. Otherwise it returns one
        /// entry per index from 0 to count−1, using the count read once at the start.
        /// </summary>
        public List<CDmvtBlobElem> GetElem()
        {
            int count = GetElemSize();
            List<CDmvtBlobElem> list = null;
            if (count > 0)
            {
                list = new List<CDmvtBlobElem>();
                if (list != null)
                {
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            CDmvtBlobElem elem = GetElem(i);
                            list.Add(elem);
                        }
                        while (++i < count);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Returns null unless the feature region has a non-negative origin and a positive size.
        /// The buffer holds width × height × 2 bytes; for example, a 100 × 50 region allocates
        /// 10000 bytes. The image is built with the width passed as its stride. A failed
        /// GetFeatureImage also returns null.
        /// </summary>
        public CDmvtImage CloneBinaryImage()
        {
            int x = 0;
            int y = 0;
            int width = 0;
            int height = 0;
            CDmvtImage cdmvtImage = null;
            if (!GetFeatureRegion(out x, out y, out width, out height) || x < 0 || (y < 0 || width <= 0) || height <= 0)
                return null;
            byte[] imageBuf = new byte[height * width * 2];
            if (GetFeatureImage(width, height, imageBuf))
            {
                cdmvtImage = new CDmvtImage();
                if (cdmvtImage != null)
                    cdmvtImage.FromRawData(width, height, width, imageBuf);
            }
            return cdmvtImage;
        }
        /// <summary>
        /// Fills the whole of gray with background first, then has the native output draw element
        /// idx with value at the given offset. A failed fill returns false before drawing. If only
        /// the draw fails, gray is left filled with background and false is returned.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe public bool DrawRegionToImage(int idx, CDmvtImage gray, int ofs_x, int ofs_y, byte value, byte background)
        {
            if (gray == null || mOutput == null || (idx < 0 || idx >= GetElemSize()) || !gray.Fill(background))
                return false;
            return Module1.dmvtBlobOutputDrawRegionImage(mOutput, (uint)idx, gray.GetHandle(), ofs_x, ofs_y, value) == 1;
        }
        /// <summary>
        /// Frees each native handle and then nulls its field, so repeated calls do nothing. The
        /// order is bbox, parameters, transform, then output. The early return applies only to the
        /// last step.
        /// </summary>
        unsafe private void CleanUp()
        {
            void *bbox = mBbox;
            if (bbox != null)
            {
                Module1.dmvtBBoxFree(bbox);
                mBbox = null;
            }
            void* param = mParam;
            if (param!=null)
            {
                Module1.dmvtBlobParamFree(param);
                mParam = null;
            }
            CDmvtRigidTrans cdmvtRigidTrans = mTrans;
            if (cdmvtRigidTrans != null)
            {
                ((IDisposable)cdmvtRigidTrans).Dispose();
                mTrans = null;
            }
            void* output = mOutput;
            if (output == null)
                return;
            Module1.dmvtBlobOutputFree(output);
            mOutput = null;
        }
        /// <summary>
        /// CleanUp runs only when disposing is true. Its finally block still calls
        /// base.Dispose(true) if CleanUp throws. When disposing is false, only the base class is
        /// called.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    CleanUp();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
