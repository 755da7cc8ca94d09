/*
 * A dilation filter whose settings live in a native parameter block reached through mParam and
 * changed through Module1 calls. The property setters raise change events only when the native
 * call reports 1. GetObjectData stores the block as a length plus a byte array, and the
 * deserializing constructor runs Initialize before restoring those bytes and the base algorithm
 * data. Execute hands the image, the locate source and the block to FilterProcess, and Dispose
 * releases the block before the base class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtDilation : CDmvtFilterRoi
    {
        /// <summary>
        /// Not serialized because it points at native memory; its contents travel through the
        /// ParameterLen and Parameters entries instead.
        /// </summary>
        [NonSerialized()]
        unsafe void* mParam;
        /// <summary>
        /// Returns true only when the native setter returns 1; the direction is cast by numeric
        /// value into the native enum.
        /// </summary>
        unsafe bool SetScanDir(DMVT_DILATION_SCAN_DIR dir)
        {
            return Module1.dmvtDilationParamSetScanDir(mParam, (en_DMVT_FILTER_SCAN_DIR)dir) == 1;
        }

        unsafe bool SetMaskSize(DMVT_DILATION_MASK_SIZE type)
        {
            return Module1.dmvtDilationParamSetMaskType(mParam, (en_DMVT_FILTER_MASK_TYPE)type) == 1;
        }

        /// <summary>
        /// Has native code write the block into a temporary buffer of nLen bytes, then copies those
        /// bytes into output. Output must hold at least nLen bytes. It returns false, leaving
        /// output unchanged, on null output, a non-positive length, a failed allocation or a native
        /// result other than 1.
        /// </summary>
        bool ParamSerializing(byte[] output)
        {
            unsafe
            {
                sbyte* buf;
                int nLen = GetParamSerializingLen();
                IntPtr ptrData = System.IntPtr.Zero;
                bool ret = false;

                if ((output != null) && (nLen > 0))
                {
                    ptrData = Module1.wi((uint)nLen);
                    if (ptrData != System.IntPtr.Zero)
                    {
                        buf = (sbyte*)ptrData.ToPointer();
                        if ((buf != null) && (Module1.dmvtDilationParamSerializing(mParam, buf) == 1))
                        {
                            IntPtr ptrDst = new System.IntPtr(buf);
                            ret = true;
                            Marshal.Copy(ptrDst, output, 0, nLen);
                        }
                    }
                }

                // Once allocated, the temporary buffer is released whether the copy succeeded or
                // not.
                if (ptrData != System.IntPtr.Zero)
                    Marshal.FreeHGlobal(ptrData);
                return ret;
            }
        }

        public CDmvtDilation()
            : base()
        {
            bool bInit = false;
            try
            {
                Initialize();
                bInit = true;
            }
            finally
            {
                // Reached only when Initialize threw, so the base class is disposed before the
                // exception propagates.
                if (!bInit)
                    base.Dispose(true);
            }
        }

        protected CDmvtDilation(SerializationInfo info, StreamingContext context)
            : base()
        {
            bool bInit = false;
            try
            {
                List<string> names;
                // A null result means there is nothing to read, and the object keeps the defaults
                // set by Initialize.
                names = CloneSerializeInfo(info);

                byte[] arrBytes = new byte[0];
                byte[] data = null;
                // Must run before ParamDeSerializing so that a native block exists to receive the
                // stored bytes.
                Initialize();

                if (arrBytes != null)
                {
                    if (names == null)
                    {
                        bInit = true;
                        return;
                    }

                    // Parameters is read only when ParameterLen is present and positive, mirroring
                    // GetObjectData, which writes 0 and no bytes for an empty block.
                    if (names.IndexOf("ParameterLen") > -1)
                    {
                        int n = 0;
                        int nLen = (int)info.GetValue("ParameterLen", n.GetType());
                        if (nLen > 0)
                        {
                            if (names.IndexOf("Parameters") > -1)
                                data = info.GetValue("Parameters", arrBytes.GetType()) as byte[];
                            if (data != null)
                                ParamDeSerializing(nLen, data);
                        }
                    }

                    // Restores the base algorithm data after the parameter block, mirroring the
                    // order used in GetObjectData.
                    DeSerializeAlgoBaseData(info, context);
                }

                if (names == null)
                {
                    bInit = true;
                    return;
                }

                IDisposable disp = names as IDisposable;
                if (disp == null)
                {
                    bInit = true;
                    return;
                }
                disp.Dispose();
                bInit = true;
            }
            finally
            {
                // Any exception before bInit is set disposes the partly built object, including
                // its native block.
                if (!bInit)
                    Dispose(true);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;

            byte[] arrBytes;
            int nLen = GetParamSerializingLen();
            if (nLen > 0)
            {
                // The length is written first so the reader knows how many parameter bytes to
                // restore.
                info.AddValue("ParameterLen", nLen);
                arrBytes = new byte[nLen];
                if (arrBytes != null)
                {
                    // A block that cannot be serialized fails the write rather than storing zeros.
                    if (!ParamSerializing(arrBytes))
                        throw new SerializationException("the parameters cannot be serialized");
                    info.AddValue("Parameters", arrBytes, arrBytes.GetType());
                }
            }
            else
                info.AddValue("ParameterLen", 0);
            SerializeAlgoBaseData(info, context);
        }


        /// <summary>
        /// When the native setter fails, no change event fires, so listeners see only directions
        /// that were applied.
        /// </summary>
        public DMVT_DILATION_SCAN_DIR ScanDir
        {
            get { return (DMVT_DILATION_SCAN_DIR)GetScanDir(); }
            set
            {
                if (SetScanDir(value))
                    OnPropertyChanged("ScanDir");
            }
        }

        public DMVT_DILATION_MASK_SIZE MaskSize
        {
            get { return (DMVT_DILATION_MASK_SIZE)GetMaskSize(); }
            set
            {
                if (SetMaskSize(value))
                    OnPropertyChanged("MaskSize");
            }
        }

        /// <summary>
        /// Filters the image using the current native parameters and returns FilterProcess's
        /// result.
        /// </summary>
        public unsafe bool Execute(CDmvtImage img)
        {
            return FilterProcess(img, GetLocateSource(), mParam);
        }

        /// <summary>
        /// Clears mParam after freeing it, so a second call does nothing.
        /// </summary>
        unsafe void Free()
        {
            void* hobj;
            hobj = mParam;
            if (hobj != null)
                Module1.dmvtDilationParamFree(hobj);
            mParam = null;
        }

        /// <summary>
        /// When disposing, the native block is freed and the base is then disposed even if Free
        /// throws; the finalizer path calls only base.Dispose(false).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Free();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
