/*
 * Wraps a native blob-matching tool. It holds raw pointers to native handles for a bounding box, a
 * parameter block, an output and a trained model, plus a managed rigid transform that positions
 * the tool. Train crops the model mask and the image to the model box and passes both crops to a
 * lower-level Train overload, after freeing any previous native model. Both public Execute
 * overloads load mTrans from the given transforms, size the box from it, require a mask and a
 * non-empty search ROI list, and then call a three-argument Execute. Property setters write
 * straight into the native parameter block and raise a change notification only when the native
 * call returns 1, and GetObjectData stores that block and the model as byte arrays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    [Serializable]
    public partial class CDmvtBlobMatch : CDmvtModelBase
    {
        /// <summary>
        /// The native handles are not serialized: GetObjectData writes byte copies of the
        /// parameters and the model instead, and Dispose frees each handle and sets it to null.
        /// </summary>
        [NonSerialized] private unsafe void* mBbox;
        [NonSerialized] private unsafe void* mParam;
        [NonSerialized] private unsafe void* mOutput;
        /// <summary>
        /// One transform is shared by both Execute overloads. Each call overwrites its reference
        /// source before the mask and box are derived from it.
        /// </summary>
        [NonSerialized] private CDmvtRigidTrans mTrans;
        /// <summary>
        /// Train frees this handle before it checks its image argument, so a call with a null image
        /// leaves no model behind.
        /// </summary>
        [NonSerialized] private unsafe void* mModel;
        /// <summary>
        /// Returns false when img is null or when the model box does not fit inside img, and
        /// otherwise returns the inner Train's result. In every case the previous model is freed
        /// and ModelIsValid is cleared first.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Train(CDmvtImage img)
        {
            int NativeX = 0, NativeY = 0, NativeW = 0, NativeH = 0;
            CDmvtImage MaskImage1 = null;
            bool NativeRet = false;
            CDmvtImage MaskImage = null;

            // This is cleared before any work, so the old model is no longer reported valid once
            // retraining starts.
            ModelIsValid = false;

            if (mModel != null)
            {
                Module1.dmvtBlobMatchModelFree(mModel);
                mModel = null;
            }

            if (img != null)
            {
                // This transform, in SAME_SRC mode with an all-zero offset and center, is used
                // only to read the model box. It is disposed before returning.
                CDmvtRigidTrans Trans = new CDmvtRigidTrans();
                Trans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);

                // If the box cannot be read, the four values stay 0 and SetBBox is skipped, so the
                // fit check below passes for any image and the crops are zero-sized.
                if (GetModelBBox(Trans, ref NativeX, ref NativeY, ref NativeW, ref NativeH))
                {
                    // The cast to short keeps only the low 16 bits, so box values must lie within
                    // -32768..32767 to arrive unchanged.
                    SetBBox((short)NativeX, (short)NativeY, (short)NativeW, (short)NativeH);
                }

                // These are the right and bottom edges of the box. For example, X=10 and W=100
                // give 110, which must not exceed img.Width.
                Int32 x = NativeW + NativeX, y = NativeH + NativeY;

                if (x <= img.Width && y <= img.Height)
                {
                    // The mask is prepared at the full image size, so the box coordinates address
                    // the same pixels in both the mask and img.
                    NativeRet = PrepareModelMaskImage(img.Width, img.Height);
                    MaskImage1 = CloneModelMaskImage();
                }
                else
                    NativeRet = false;

                if (MaskImage1 != null && NativeRet)
                {
                    // MaskImage1 is reused. It first holds the full mask, which is cropped and
                    // then disposed, and next it holds the image crop. After this block MaskImage
                    // is the mask crop and MaskImage1 is the image crop.
                    MaskImage = MaskImage1.Cutting(NativeX, NativeY, NativeW, NativeH);
                    MaskImage1.Dispose();
                    MaskImage1 = img.Cutting(NativeX, NativeY, NativeW, NativeH);
                }
                else
                {
                    // A mask cloned before a failed preparation is disposed, not dropped.
                    MaskImage1?.Dispose();
                    MaskImage1 = MaskImage = null;
                }

                // The inner Train receives the image crop first and the mask crop second.
                if (NativeRet)
                    NativeRet = Train(MaskImage1, MaskImage);


                // Both crops and the helper transform are disposed whenever img is non-null,
                // whatever Train returned.
                if (MaskImage1 != null)
                    MaskImage1.Dispose();
                if (MaskImage != null)
                    MaskImage.Dispose();
                if (Trans != null)
                    Trans.Dispose();

                return NativeRet;
            }

            return false;
        }
        /// <summary>
        /// The private range setters pass both bounds to the native parameter block in one call,
        /// and a return of 1 means the pair was accepted. Lower is clamped against upper by the
        /// public properties, not here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetRoundnessRange(double lower, double upper)
        {

            return Module1.dmvtBlobMatchParamSetRoundnessRange(mParam, lower, upper) == 1;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetMajorAxisLenRange(double lower, double upper)
        {

            return Module1.dmvtBlobMatchParamSetMajorAxisLengthRange(mParam, lower, upper) == 1;
        }

        /// <summary>
        /// Copies the native parameter block into output through a temporary unmanaged buffer of
        /// GetParamSerializingLen bytes, which is freed before returning. output must be at least
        /// that long or Marshal.Copy throws. Returns false for null output, a zero length or a
        /// native failure.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            sbyte* NativeBuff;

            int BuffSize = GetParamSerializingLen();

            IntPtr pNative = IntPtr.Zero;

            bool NativeRet = false;
            if ((output != null) && BuffSize > 0)
            {
                pNative = Marshal.AllocHGlobal(BuffSize);

                if (pNative != IntPtr.Zero)
                {
                    NativeBuff = (sbyte*)pNative.ToPointer();

                    if ((NativeBuff != null) && Module1.dmvtBlobMatchParamSerializing(mParam, NativeBuff) == 1)
                    {
                        NativeRet = true;
                        IntPtr NativePtr = new IntPtr(NativeBuff);
                        Marshal.Copy(NativePtr, output, 0, BuffSize);
                    }
                }

            }

            if (pNative != IntPtr.Zero)
                Marshal.FreeHGlobal(pNative);
            return NativeRet;

        }
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetAreaThresh(UInt32 lower, UInt32 upper)
        {

            return Module1.dmvtBlobMatchParamSetAreaThresh(mParam, lower, upper) == 1;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetPerimeterRange(UInt32 lower, UInt32 upper)
        {

            return Module1.dmvtBlobMatchParamSetPerimeterRange(mParam, lower, upper) == 1;
        }
        /// <summary>
        /// Builds mTrans from separate transforms. cx and cy supply the center (the ROI center in
        /// DIFFERENCE_SRC mode, the rotate center otherwise), taking x only from cx and y only from
        /// cy. dx, dy and dtheta supply the x offset, the y offset and the angle. cx and cy may be
        /// null; the others must not be.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx,
                            CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            bool NativeRet;

            List<CDmvtRoi> SearchRoiHandle = null;
            CDmvtImage MaskHandle;
            float xs , ys , rets , xo, yo, reto, offsetX, offsetY;
            int x = 0, y = 0, w = 0, h = 0;

            xo = 0.0f; yo = 0.0f; reto = 0.0f; xs = 0.0f; ys = 0.0f; rets = 0.0f;

            if ((dx != null) && (dy != null) && (gray != null) && (mTrans != null) && (dtheta != null))
            {
                // The search ROI center is the default center, and each axis is overridden below
                // when its transform is given.
                GetSearchROICenter(ref xs, ref ys);

                if (cx != null)
                {
                    if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                        cx.GetRoiCenter(out xo,out yo );
                    else
                        cx.GetRotateCenter(out xo,out yo );

                    xs = xo;
                }

                if (cy != null)
                {
                    if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                        cy.GetRoiCenter(out xo,out yo );
                    else
                        cy.GetRotateCenter(out xo,out yo );

                    ys = yo;
                }

                // Each GetOffset call fills all three outputs, but only one component is kept from
                // each: x from dx, y from dy and the angle from dtheta.
                dx.GetOffset(out xo,out yo,out reto  );

                offsetX = xo;


                dy.GetOffset(out xo,out yo,out reto  );

                offsetY = yo;


                dtheta.GetOffset(out xo,out yo,out reto  );

                rets = reto;


                // For example, a dx x-offset of 5, a dy y-offset of -3 and a dtheta angle of 2
                // give SetRefSource(DIFFERENCE_SRC, 5, -3, 2, xs, ys).
                mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, offsetX, offsetY, rets, xs, ys);

                // The mask and the box both read mTrans, so they must come after SetRefSource, or
                // they would use the previous call's placement.
                MaskHandle = GetMaskHandle(gray, mTrans);

                // The run fails if the box cannot be read or set.
                if (GetBBox(mTrans, ref x, ref y, ref w, ref h))
                    NativeRet = SetBBox((short)x, (short)y, (short)w, (short)h);
                else
                    NativeRet = false;

                if ((MaskHandle != null) && NativeRet)
                    SearchRoiHandle = GetSearchRoiHandle();
                else
                    NativeRet = false;

                // A missing or empty search ROI list makes the run fail without calling the native
                // matcher.
                if ((SearchRoiHandle != null) && NativeRet)
                {
                    if (SearchRoiHandle.Count > 0)
                        NativeRet = Execute(gray, MaskHandle, mTrans);
                    else
                        NativeRet = false;
                }
                else
                    NativeRet = false;

                return NativeRet;
            }
            return false;
        }

        /// <summary>
        /// Runs with a single transform. in_trans is copied into mTrans through SetRigidTrans; when
        /// in_trans is null, mTrans is reset to SAME_SRC with zero offsets. The remaining steps
        /// match the five-transform overload, and the method returns false when gray or mTrans is
        /// null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            CDmvtRigidTrans RigidTrans;
            bool NativeRet;

            List<CDmvtRoi> SearchRoiHandle = null;
            CDmvtImage MaskHandle;
            int x = 0, y = 0, w = 0, h = 0;

            if (gray != null)
            {
                // RigidTrans refers to the same object as mTrans, so every change here lands in
                // mTrans.
                RigidTrans = mTrans;

                if (RigidTrans != null)
                {
                    if (in_trans != null)
                    {
                        // A failed copy returns false at once, before the mask or the box is read.
                        if (!SetRigidTrans(in_trans, RigidTrans))
                            return false;
                        CDmvtRigidTrans Trans = mTrans;
                        MaskHandle = GetMaskHandle(gray, Trans);

                        if (GetBBox(Trans, ref x, ref y, ref w, ref h))
                            NativeRet = SetBBox((short)x, (short)y, (short)w, (short)h);
                        else
                            NativeRet = false;
                    }
                    else
                    {
                        // Without in_trans the tool runs at its trained position with zero offset
                        // and angle.
                        RigidTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f,
                            0f, 0f);
                        CDmvtRigidTrans Trans = mTrans;
                        MaskHandle = GetMaskHandle(gray, Trans);

                        if (GetBBox(Trans, ref x, ref y, ref w, ref h))
                            NativeRet = SetBBox((short)x, (short)y, (short)w, (short)h);
                        else
                            NativeRet = false;
                    }

                    if ((MaskHandle != null) && NativeRet)
                        SearchRoiHandle = GetSearchRoiHandle();
                    else
                        NativeRet = false;

                    // As in the other overload, a null or empty search ROI list fails the run
                    // without calling the native matcher.
                    if ((SearchRoiHandle != null) && NativeRet)
                    {
                        if (SearchRoiHandle.Count > 0)
                            NativeRet = Execute(gray, MaskHandle, mTrans);
                        else
                            NativeRet = false;
                    }
                    else
                        NativeRet = false;

                    return NativeRet;
                }
            }
            return false;
        }
        /// <summary>
        /// If Initialize throws, base.Dispose(true) runs before the exception propagates.
        /// </summary>
        public CDmvtBlobMatch()
        {
            bool Initialized = false;

            try
            {
                Initialize();
                Initialized = true;
            }
            finally
            {
                if (!Initialized)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Writes ParameterSize and Parameter, then ModelSize and ShapeModel. Each pair holds a
        /// byte copy of a native block sized by its length query, and a length of 0 writes only the
        /// size entry. Base algorithm and model data follow.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                byte[] Data;
                int Size;
                Size = GetParamSerializingLen();
                if (Size > 0)
                {
                    info.AddValue("ParameterSize", Size);

                    Data = new byte[Size];
                    if (Data != null)
                    {
                        // A block that cannot be serialized fails the write rather than storing zeros.
                        if (!ParamSerializing(Data))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameter", Data, Data.GetType());
                    }
                }
                else
                    info.AddValue("ParameterSize", 0);

                Size = GetModelSerializingLen();
                if (Size > 0)
                {
                    info.AddValue("ModelSize", Size);

                    Data = new byte[Size];
                    if (Data != null)
                    {
                        if (!ModelSerializing(Data))
                            throw new SerializationException("the model cannot be serialized");
                        info.AddValue("ShapeModel", Data, Data.GetType());
                    }
                }
                else
                    info.AddValue("ModelSize", 0);

                SerializeAlgoBaseData(info, context);
                SerializeModelBaseData(info, context);
            }
        }

        /// <summary>
        /// When disposing, frees each native handle and the managed transform and sets each to
        /// null, so a repeated call skips them. base.Dispose(true) then runs from finally even if a
        /// free throws. The false path calls only base.Dispose(false).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (mBbox != null)
                    {
                        Module1.dmvtBBoxFree(mBbox);
                        mBbox = null;
                    }
                    if (mParam != null)
                    {
                        Module1.dmvtBlobMatchParamFree(mParam);
                        mParam = null;
                    }
                    if (mTrans != null)
                    {
                        mTrans.Dispose();
                        mTrans = null;
                    }
                    if (mModel != null)
                    {
                        Module1.dmvtBlobMatchModelFree(mModel);
                        mModel = null;
                    }
                    if (mOutput != null)
                    {
                        Module1.dmvtBlobMatchOutputFree(mOutput);
                        mOutput = null;
                    }
                    // Cleared because the model handle no longer exists.
                    ModelIsValid = false;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        /// <summary>
        /// The write-only parameter properties cast the managed enum to the native one. They raise
        /// OnPropertyChanged only when the native setter returns 1, and a rejected value produces
        /// no notification.
        /// </summary>
        public unsafe CDMVT_ALGO_BLOB_MATCH_DEFECT_TYPE DefectType
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetInspectMode(mParam, (en_DMVT_BLOB_MATCH_DEFECT_TYPE) value) == 1)
                    OnPropertyChanged("DefectType");
            }
        }
        public unsafe Byte DefectThreshold
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetDefectThreshold(mParam, value) == 1)
                    OnPropertyChanged("DefectThreshold");
            }
        }
        public unsafe CDMVT_ALGO_BLOB_MATCH_FEATURE_IMG_TYPE FeatureImageType
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetFeatureImageType(mParam, (en_DMVT_BLOB_MATCH_FEATURE_IMG_OPTION) value) ==
                    1)
                    OnPropertyChanged("FeatureImageType");
            }
        }
        public unsafe int BlockSize
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetBlockSize(mParam, value) == 1)
                    OnPropertyChanged("BlockSize");
            }
        }
        public unsafe Byte Gain
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetGain(mParam, value) == 1)
                    OnPropertyChanged("Gain");
            }
        }
        public unsafe Byte Noise
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetNoise(mParam, value) == 1)
                    OnPropertyChanged("Noise");
            }
        }
        public unsafe Int32 Target
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetTarget(mParam, value) == 1)
                    OnPropertyChanged("Target");
            }
        }

        /// <summary>
        /// The native setter receives true as 1 and false as 0.
        /// </summary>
        public unsafe bool IgnoreBoundary
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                Int32 bFlag = value ? 1 : 0;

                if (Module1.dmvtBlobMatchParamSetBoundaryFlag(mParam, bFlag) == 1)
                    OnPropertyChanged("IgnoreBoundary");
            }
        }

        public unsafe bool GetAllMatchResult
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                Int32 bFlag = value ? 1 : 0;

                if (Module1.dmvtBlobMatchParamSetAllMatchResultFlag(mParam, bFlag) == 1)
                    OnPropertyChanged("GetAllMatchResult");
            }
        }
        /// <summary>
        /// The method value is passed as a plain Int32 rather than as a native enum.
        /// </summary>
        public unsafe DMVT_BLOB_MATCH_SURFACE_DEFECT_METHOD DetectSurfaceDefectMethod { set {
            if (Module1.dmvtBlobMatchParamSetDetectSurfaceDefectMethod(mParam, (Int32)value) == 1)
                OnPropertyChanged("DetectSurfaceDefectMethod");
        } }

        public unsafe bool CalculateMinAreaRect
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                Int32 bFlag = value ? 1 : 0;

                if (Module1.dmvtBlobMatchParamSetMinAreaRectFlag(mParam, bFlag) == 1)
                    OnPropertyChanged("CalculateMinAreaRect");
            }
        }
        public unsafe DMVT_ALGO_BLOB_MATCH_SORT_TYPE SortCriteria
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetSortCriteria(mParam, (en_DMVT_BLOB_MATCH_SORT_TYPE) value) == 1)
                    OnPropertyChanged("SortCriteria");
            }
        }
        public unsafe float Score
        {
            set
            {
                if (Module1.dmvtBlobMatchParamSetScore(mParam, value) == 1)
                    OnPropertyChanged("Score");
            }
        }
        /// <summary>
        /// The getters seed the pair with 0 and 999999, and those values are returned if
        /// GetAreaThresh does not overwrite them.
        /// </summary>
        public UInt32 AreaLower
        {
            get
            {
                UInt32 Lower = 0, Upper = 999999;
                GetAreaThresh(ref Lower, ref Upper);
                return Lower;
            }
            // Reads the current upper bound, caps the new lower bound at it and writes both. With
            // Upper 500, setting 800 stores Lower 500 and setting 200 stores 200.
            set
            {
                UInt32 Upper = 999999, Lower = 0;

                GetAreaThresh(ref Lower, ref Upper);

                Lower = value < Upper ? value : Upper;

                if (SetAreaThresh(Lower, Upper))
                    OnPropertyChanged("AreaLower");
            }
        }
        public UInt32 AreaUpper
        {
            get
            {
                UInt32 Lower = 0, Upper = 999999;
                GetAreaThresh(ref Lower, ref Upper);
                return Upper;
            }
            set
            {
                UInt32 Lower = 0, Upper = 999999;

                GetAreaThresh(ref Lower, ref Upper);

                // Upper is raised to at least the current lower bound. With Lower 50, setting 20
                // stores Upper 50.
                Upper = value > Lower ? value : Lower;

                if (SetAreaThresh(Lower, Upper))
                    OnPropertyChanged("AreaUpper");
            }
        }

        /// <summary>
        /// Follows the same read, clamp and write pattern as the area pair, with 0 and 100 as the
        /// seed values.
        /// </summary>
        public double RoundnessLower
        {
            get
            {
                double Lower = 0, Upper = 100;
                GetRoundnessRange(ref Lower, ref Upper);
                return Lower;
            }
            set
            {
                double Upper = 100.0, Lower = 0;

                GetRoundnessRange(ref Lower, ref Upper);

                // With Upper 80, setting 95 stores Lower 80.
                Lower = value < Upper ? value : Upper;

                if (SetRoundnessRange(Lower, Upper))
                    OnPropertyChanged("RoundnessLower");
            }
        }
        public double RoundnessUpper
        {
            get
            {
                double Lower = 0, Upper = 100;

                GetRoundnessRange(ref Lower, ref Upper);
                return Upper;
            }
            set
            {
                double Upper = 100.0, Lower = 0;

                GetRoundnessRange(ref Lower, ref Upper);

                Upper = value > Lower ? value : Lower;

                if (SetRoundnessRange(Lower, Upper))
                    OnPropertyChanged("RoundnessUpper");
            }
        }
        /// <summary>
        /// Seeds 0 and 999999.0, and the setters clamp against the stored opposite bound as the
        /// area pair does.
        /// </summary>
        public double MajorAxisLower
        {
            get
            {
                double Lower = 0, Upper = 999999.0;
                GetMajorAxisLenRange(ref Lower, ref Upper);
                return Lower;
            }
            set
            {
                double Upper = 999999.0, Lower = 0;
                GetMajorAxisLenRange(ref Lower, ref Upper);

                Lower = value < Upper ? value : Upper;

                if (SetMajorAxisLenRange(Lower, Upper))
                    OnPropertyChanged("MajorAxisLower");
            }
        }
        public double MajorAxisUpper
        {
            get
            {
                double Lower = 0, Upper = 999999.0;

                GetMajorAxisLenRange(ref Lower, ref Upper);
                return Upper;
            }
            set
            {
                double Lower = 0, Upper = 999999.0;

                GetMajorAxisLenRange(ref Lower, ref Upper);

                Upper = value > Lower ? value : Lower;

                if (SetMajorAxisLenRange(Lower, Upper))
                    OnPropertyChanged("MajorAxisUpper");
            }
        }
        /// <summary>
        /// The perimeter bounds use the same read, clamp and write pattern through the native
        /// perimeter range.
        /// </summary>
        public UInt32 PerimeterLower
        {
            get
            {
                UInt32 Lower = 0, Upper = 999999;
                GetPerimeterRange(ref Lower, ref Upper);
                return Lower;
            }
            set
            {
                UInt32 Upper = 999999, Lower = 0;
                GetPerimeterRange(ref Lower, ref Upper);

                Lower = value < Upper ? value : Upper;

                if (SetPerimeterRange(Lower, Upper))
                    OnPropertyChanged("PerimeterLower");
            }
        }
        public UInt32 PerimeterUpper
        {
            get
            {
                UInt32 Lower = 0, Upper = 999999;

                GetPerimeterRange(ref Lower, ref Upper);
                return Upper;
            }
            set
            {
                UInt32 Upper = 999999, Lower = 0;

                GetPerimeterRange(ref Lower, ref Upper);

                // With Lower 30, setting 10 stores Upper 30.
                Upper = value > Lower ? value : Lower;

                if (SetPerimeterRange(Lower, Upper))
                    OnPropertyChanged("PerimeterUpper");
            }
        }
    }
}
