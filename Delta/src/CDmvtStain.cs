/*
 * Drives a native stain algorithm through Module1 and owns native handles for a bounding box, a
 * parameter block and an output, plus a rigid transform, all freed on dispose. Property setters
 * forward each value to the native parameter block and raise a change notification only when the
 * native call returns 1. Both public Execute overloads follow one path: configure mTrans, build
 * the masked view image, compute and store a bounding box, fetch the search ROIs, then run the
 * four-argument Execute on the first ROI. Any missing input or failed step gives false.
 * Serialization stores the parameter block as a length plus raw bytes, and GetElem reads results
 * back as CDmvtStainElem values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.ExceptionServices;

namespace Delta
{
    [Serializable]
    public partial class CDmvtStain : CDmvtAlgoBase
    {
        /// <summary>
        /// Native pointers cannot be serialized, so these handles are marked NonSerialized. Both
        /// constructors call Initialize, and ReleaseResources frees each handle.
        /// </summary>
        [NonSerialized] private unsafe void* mBbox = null;
        [NonSerialized] private unsafe void* mParam = null;
        [NonSerialized] private unsafe void* mOutput = null;
        /// <summary>
        /// Both Execute overloads reconfigure this one transform on every call, so it keeps the
        /// reference settings of the most recent call.
        /// </summary>
        [NonSerialized] private CDmvtRigidTrans mTrans = null;

        /// <summary>
        /// Each private setter returns true only when the native call returns 1; the public
        /// properties use that result to decide whether to raise a change notification.
        /// </summary>
        private unsafe bool SetMinArea(int value)
        {
            return Module1.dmvtStainParamSetMinArea(mParam, value) == 1;
        }

        private unsafe bool SetTargetCnt(int cnt)
        {
            return Module1.dmvtStainParamSetTargetCnt(mParam, cnt) == 1;
        }

        private unsafe bool SetBlockShift(int shift)
        {
            return Module1.dmvtStainParamSetBlockShift(mParam, shift) == 1;
        }

        private unsafe bool SetBlockSize(int width, int length)
        {
            return Module1.dmvtStainParamSetBlockSize(mParam, width, length) == 1;
        }

        private unsafe bool SetThreshold(byte strength)
        {
            return Module1.dmvtStainParamSetThreshold(mParam, strength) == 1;
        }

        private unsafe bool SetScanType(DMVT_ALGO_STAIN_SCAN_TYPE type)
        {
            // The managed enum is cast to the native enum by numeric value, so the two enums must
            // keep the same underlying numbers.
            return Module1.dmvtStainParamSetScanType(mParam, (en_DMVT_ALGO_STAIN_SCAN_TYPE)type) == 1;
        }

        /// <summary>
        /// Copies the native parameter block into output through a temporary unmanaged buffer of
        /// GetParamSerializingLen bytes. Output must hold at least that many bytes, or Marshal.Copy
        /// throws. Returns false, leaving output untouched, on null output, a non-positive length,
        /// a failed allocation or a native result other than 1.
        /// </summary>
        private bool ParamSerializing(byte[] output)
        {
            unsafe
            {
                sbyte* buf = null;

                Int32 length = GetParamSerializingLen();
                IntPtr mem = IntPtr.Zero;
                bool result = false;
                if (output != null)
                {
                    if (length > 0)
                    {
                        mem = Module1.wi((UInt32)length);
                        if (mem != IntPtr.Zero)
                        {
                            buf = (sbyte*)mem.ToPointer();
                            if (buf != null)
                            {
                                if (Module1.dmvtStainParamSerializing(mParam, buf) == 1)
                                {
                                    result = true;
                                    IntPtr source = new IntPtr(buf);
                                    Marshal.Copy(source, output, 0, length);
                                }
                            }
                        }
                    }
                }
                // The temporary buffer is freed after success and after a failed native call
                // alike.
                if (mem != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(mem);
                }
                return result;
            }
        }

        private unsafe bool SetSortCriteria(DMVT_ALGO_STAIN_SORTING_CRITERIA type)
        {
            return Module1.dmvtStainParamSetSortCriteria(mParam, (en_DMVT_ALGO_STAIN_SORTING_CRITERIA)type) == 1;
        }

        /// <summary>
        /// Runs with a position built from other transforms. The rotation center starts at the
        /// search ROI center; when cx or cy is given, it replaces X or Y with that transform's ROI
        /// center in DIFFERENCE_SRC mode, and with its rotate center otherwise. Example: cx in
        /// DIFFERENCE_SRC with ROI center (120, 80) sets center_x to 120, and its 80 is discarded.
        /// gray, dx, dy, dtheta and mTrans must be non-null or the result is false.
        /// </summary>
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, 
            CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            bool result = false;
            int bx = 0, by = 0, bw = 0, bh = 0;
            List<CDmvtRoi> roilist = null;
            CDmvtImage view_img = null;
            Single cx1, angle, cy1, tx, ty, center_x, center_y;
            tx = ty = center_x = center_y = angle = cy1 = cx1 = 0;
            if (dx != null && dy != null && gray != null && mTrans != null && dtheta != null)
            {
                GetSearchROICenter(ref center_x, ref center_y);
                if (cx != null)
                {
                    if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    {
                        cx.GetRoiCenter(out cx1, out cy1);
                    }
                    else
                    {
                        cx.GetRotateCenter(out cx1, out cy1);
                    }
                    center_x = cx1;
                }
                if (cy != null)
                {
                    if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
                    {
                        cy.GetRoiCenter(out cx1, out cy1);
                    }
                    else
                    {
                        cy.GetRotateCenter(out cx1, out cy1);
                    }
                    center_y = cy1;
                }
                // Each GetOffset call overwrites cx1, cy1 and angle, so only the needed part is
                // kept: X from dx, Y from dy, and the angle from dtheta because that call comes
                // last.
                dx.GetOffset(out cx1, out cy1, out angle);
                tx = cx1;
                dy.GetOffset(out cx1, out cy1, out angle);
                ty = cy1;
                dtheta.GetOffset(out cx1, out cy1, out angle);
                mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, tx, ty, angle, center_x, center_y);
                view_img = GetMaskHandle(gray, mTrans);
                // The bounding box values are cast to Int16, so anything outside -32768..32767
                // wraps before it reaches SetBBox.
                if (GetBBox(mTrans, ref bx, ref by, ref bw, ref bh))
                {
                    result = SetBBox((Int16)bx, (Int16)by, (Int16)bw, (Int16)bh);
                }
                else
                {
                    result = false;
                }
                // ROIs are fetched only after the mask image and the bounding box both succeed;
                // only the first ROI is used, and an empty list gives false.
                if (view_img != null && result)
                {
                    roilist = GetSearchRoiHandle();
                }
                else
                {
                    result = false;
                }
                if (roilist != null && result)
                {
                    if (roilist.Count > 0)
                    {
                        // The four-argument overload runs the algorithm, and its return value
                        // becomes this method's result.
                        result = Execute(gray, view_img, roilist[0], mTrans);
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs with one transform. A non-null in_trans is applied to mTrans through SetRigidTrans,
        /// and a failure there returns false at once. A null in_trans resets mTrans to SAME_SRC
        /// with offsets, angle and center all zero. From there the steps match the other overload;
        /// a null gray or mTrans gives false.
        /// </summary>
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            bool result = false;
            int bx = 0, by = 0, bw = 0, bh = 0;
            List<CDmvtRoi> roilist = null;
            CDmvtRigidTrans trans = null, tmp = null;
            CDmvtImage view_img = null;
            if (gray != null)
            {
                tmp = mTrans;
                if (tmp != null)
                {
                    if (in_trans != null)
                    {
                        if (!SetRigidTrans(in_trans, tmp))
                        {
                            return false;
                        }
                        trans = mTrans;
                    }
                    else
                    {
                        // Resetting here keeps an earlier call's DIFFERENCE_SRC settings from
                        // carrying over into this run.
                        tmp.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0, 0, 0, 0, 0);
                        trans = mTrans;
                    }
                    view_img = GetMaskHandle(gray, trans);
                    if (GetBBox(trans, ref bx, ref by, ref bw, ref bh))
                    {
                        result = SetBBox((Int16)bx, (Int16)by, (Int16)bw, (Int16)bh);
                    }
                    else
                    {
                        result = false;
                    }
                    if (view_img != null && result)
                    {
                        roilist = GetSearchRoiHandle();
                    }
                    else
                    {
                        result = false;
                    }
                    if (roilist != null && result)
                    {
                        if (roilist.Count > 0)
                        {
                            result = Execute(gray, view_img, roilist[0], trans);
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// If Initialize throws, the finally block disposes the base before the exception leaves;
        /// run_finalized is set only after Initialize returns.
        /// </summary>
        public CDmvtStain()
            : base()
        {
            bool run_finalized = false;
            try
            {
                Initialize();
                run_finalized = true;
            }
            finally
            {
                if (!run_finalized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Deserialization constructor. Initialize builds fresh native state first. When
        /// ParameterLen is positive and Parameters is present, the saved bytes are loaded into the
        /// parameter block. Base data is then restored whenever the member list is available. On
        /// failure this class's Dispose runs, which also releases the native handles.
        /// </summary>
        protected CDmvtStain(SerializationInfo info, StreamingContext context)
            : base()
        {
            bool run_finalized = false;
            try
            {
                ////// Get Param
                byte[] memory = new byte[0];
                byte[] val = null;
                // Member names are collected first so absent entries are skipped; asking
                // SerializationInfo.GetValue for a missing name would throw.
                List<String> memberNames = CloneSerializeInfo(info);
                Initialize();
                if (memory != null)
                {
                    if (memberNames != null)
                    {
                        if (memberNames.IndexOf("ParameterLen") > -1)
                        {
                            Int32 paramLen = 0;
                            paramLen = (Int32)info.GetValue("ParameterLen", paramLen.GetType());
                            if (paramLen > 0)
                            {
                                if (memberNames.IndexOf("Parameters") > -1)
                                {
                                    val = info.GetValue("Parameters", memory.GetType()) as Byte[];
                                }
                                if (val != null)
                                {
                                    ParamDeSerializing(paramLen, val);
                                }
                            }
                        }
                        ////// Get Algo basedata
                        DeSerializeAlgoBaseData(info, context);
                    }
                }
                run_finalized = true;
            }
            finally
            {
                if (!run_finalized)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Writes ParameterLen and, when it is positive, the raw parameter bytes, then the base
        /// data. A zero or negative length writes ParameterLen = 0, which the deserialization
        /// constructor treats as nothing to restore.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                Byte[] data;
                Int32 len = GetParamSerializingLen();
                if (len > 0)
                {
                    ////// Parameters
                    info.AddValue("ParameterLen", len);
                    data = null;
                    data = new byte[len];
                    if (data != null)
                    {
                        // A block that cannot be serialized fails the write rather than storing zeros.
                        if (!ParamSerializing(data))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameters", data, data.GetType());
                    }
                }
                else
                {
                    ////// empty
                    info.AddValue("ParameterLen", 0);
                }
                ////// Pass to base
                SerializeAlgoBaseData(info, context);
            }
        }

        /// <summary>
        /// Getters cast the stored value to the managed enum. Setters notify only on native
        /// success, so a rejected value keeps the old setting and raises no event.
        /// </summary>
        public DMVT_ALGO_STAIN_SORTING_CRITERIA SortCriteria
        {
            get { return (DMVT_ALGO_STAIN_SORTING_CRITERIA)GetSortCriteria(); }
            set { if (SetSortCriteria(value)) OnPropertyChanged("SortCriteria"); }
        }

        public DMVT_ALGO_STAIN_SCAN_TYPE ScanType
        {
            get { return (DMVT_ALGO_STAIN_SCAN_TYPE)GetScanType(); }
            set { if (SetScanType(value)) OnPropertyChanged("ScanType"); }
        }

        public Byte Threshold
        {
            get { return GetThreshold(); }
            set { if (SetThreshold(value)) OnPropertyChanged("Threshold"); }
        }

        public int BlockHeight
        {
            get
            {
                int w = 1, h = 1;
                GetBlockSize(ref w, ref h);
                return h;
            }
            set
            {
                // The current size is read first so that setting the height passes the existing
                // width back unchanged.
                int w = 1, h = 1;
                GetBlockSize(ref w, ref h);
                if (SetBlockSize(w, value)) OnPropertyChanged("BlockHeight");
            }
        }

        public int BlockWidth
        {
            get
            {
                int w = 1, h = 1;
                GetBlockSize(ref w, ref h);
                return w;
            }
            set
            {
                int w = 1, h = 1;
                GetBlockSize(ref h, ref w);
                if (SetBlockSize(value, w)) OnPropertyChanged("BlockWidth");
            }
        }

        public int BlockShift
        {
            get { return GetBlockShift(); }
            set { if (SetBlockShift(value)) OnPropertyChanged("BlockShift"); }
        }

        public int TargetCnt
        {
            get { return GetTargetCnt(); }
            set { if (SetTargetCnt(value)) OnPropertyChanged("TargetCnt"); }
        }

        public int MinArea
        {
            get { return GetMinArea(); }
            set { if (SetMinArea(value)) OnPropertyChanged("MinArea"); }
        }

        /// <summary>
        /// Write-only: true goes to the native block as 1 and false as 0, and a notification
        /// follows only when the native call returns 1.
        /// </summary>
        public bool ProcessBoundary
        {
            set
            {
                unsafe
                {
                    Int32 flag = (value) ? (1) : (0);
                    if (Module1.dmvtStainParamSetProcessBoundaryFlag(mParam, flag) == 1) OnPropertyChanged("ProcessBoundary");
                }
            }
        }

        /// <summary>
        /// Builds the list by index from 0 to GetElemSize() - 1 through the single-index GetElem. A
        /// count of zero or less returns null, not an empty list.
        /// </summary>
        public List<CDmvtStainElem> GetElem()
        {
            int i = 0;
            List<CDmvtStainElem> list = null;
            Int32 len = GetElemSize();
            if (len > 0)
            {
                list = new List<CDmvtStainElem>();
                if (list != null)
                {
                    for (i = 0; i < len; i++)
                    {
                        CDmvtStainElem elem = GetElem(i);
                        list.Add(elem);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Frees each native handle and disposes mTrans, nulling each field afterwards, so a second
        /// call skips anything already released.
        /// </summary>
        unsafe private void ReleaseResources()
        {
            IDisposable drt;

            if (mBbox != null)
            {
                Module1.dmvtBBoxFree(mBbox);
                mBbox = null;
            }

            if (mParam != null)
            {
                Module1.dmvtStainParamFree(mParam);
                mParam = null;
            }

            drt = mTrans;
            if (drt != null)
            {
                drt.Dispose();
                mTrans = null;
            }

            if (mOutput != null)
            {
                Module1.dmvtStainOutputFree(mOutput);
                mOutput = null;
            }
        }

        /// <summary>
        /// With disposing true, the handles are released and the base is then disposed even if the
        /// release throws. With false, only the base's Dispose(false) runs and the handles here are
        /// left untouched.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    };
}
