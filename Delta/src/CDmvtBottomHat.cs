/*
 * Wraps a native bottom-hat filter whose settings live in a native parameter block held in mParam.
 * The default constructor only runs Initialize. The serialization constructor also restores the
 * block from the ParameterLen and Parameters entries that GetObjectData writes, plus the base
 * algorithm data. Scan direction and mask size have getters and setters, while mask shape is
 * write-only, and each setter raises OnPropertyChanged only when its native call returns 1.
 * Execute hands the image, the locate source and the parameter block to FilterProcess.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    [Serializable]
    public partial class CDmvtBottomHat : CDmvtFilterRoi
    {
        /// <summary>
        /// Dispose frees this handle and sets it to null. It is not serialized because
        /// GetObjectData stores its bytes instead.
        /// </summary>
        [NonSerialized]
        private unsafe void* mParam;


        public CDmvtBottomHat()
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
        /// Initialize runs before any entry is read, so missing entries leave its defaults in
        /// place. Parameters is read only when ParameterLen exists and is positive. If anything
        /// throws before Initialized is set, this object's own Dispose runs.
        /// </summary>
        protected CDmvtBottomHat(SerializationInfo info,
        StreamingContext context) 
        {
            bool Initialized = false;

            try
            {
                List<String> DataName;
                byte[] Param = new byte[0];
                byte[] Parameters = null;
                IDisposable Value;

                DataName = CloneSerializeInfo(info);

                Initialize();

                if (Param != null)
                {
                    if (DataName == null)
                    {
                        Initialized = true;
                        return;
                    }

                    // For example, ParameterLen 64 together with a Parameters entry passes the
                    // count 64 and the array to ParamDeSerializing.
                    if (DataName.IndexOf("ParameterLen") > -1)
                    {
                        int ParameterLen = 0;
                        
                        int SerializeCount = (Int32)info.GetValue("ParameterLen", ParameterLen.GetType());

                        if (SerializeCount > 0)
                        {
                            if (DataName.IndexOf("Parameters") > -1)
                                Parameters = info.GetValue("Parameters", Param.GetType()) as byte[];

                            if (Parameters != null)
                                ParamDeSerializing(SerializeCount, Parameters);
                        }
                    }
                    DeSerializeAlgoBaseData(info, context);
                }
                if (DataName == null)
                {
                    Initialized = true;
                    return;
                }

                Value = DataName as IDisposable;

                if (Value == null)
                {
                    Initialized = true;
                    return;
                }

                Value.Dispose();
                Initialized = true;
            }
            finally
            {
                if (!Initialized)
                    Dispose(true);
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetScanDir(DMVT_BOTTOM_HAT_SCAN_DIR dir)
        {

            return Module1.dmvtBottomHatParamSetScanDir(mParam,(en_DMVT_FILTER_SCAN_DIR) dir) == 1;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetMaskSize(DMVT_BOTTOM_HAT_MASK_SIZE type)
        {

            return Module1.dmvtBottomHatParamSetMaskType(mParam, (en_DMVT_FILTER_MASK_TYPE) type) == 1;
        }

        /// <summary>
        /// Copies the native parameter block into output through a temporary unmanaged buffer of
        /// GetParamSerializingLen bytes, freed before returning. Returns false for null output, a
        /// zero length or a native failure.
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

                    if ((NativeBuff != null) && Module1.dmvtBottomHatParamSerializing(mParam, NativeBuff) == 1)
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
        /// <summary>
        /// Writes ParameterLen and Parameters, the names the serialization constructor looks for. A
        /// length of 0 writes only ParameterLen, and the constructor then skips the block.
        /// </summary>
        public override void GetObjectData(SerializationInfo info,
        StreamingContext context)
        {
            if (info != null)
            {
                byte[] Data;
                int Size;
                Size = GetParamSerializingLen();
                if (Size > 0)
                {
                    info.AddValue("ParameterLen", Size);

                    Data = new byte[Size];
                    if (Data != null)
                    {

                        if (!ParamSerializing(Data))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameters", Data, Data.GetType());
                    }
                }
                else
                    info.AddValue("ParameterLen", 0);

                SerializeAlgoBaseData(info, context);
            }
            
        }
        /// <summary>
        /// The getter casts the raw value from GetScanDir to the managed enum without a range
        /// check.
        /// </summary>
        public DMVT_BOTTOM_HAT_SCAN_DIR ScanDir
        {
            get
            {
                return (DMVT_BOTTOM_HAT_SCAN_DIR)(GetScanDir());
            }
            set
            {
                if (SetScanDir(value))
                    OnPropertyChanged("ScanDir");
            }
        }
        public DMVT_BOTTOM_HAT_MASK_SIZE MaskSize
        {
            get
            {
                return (DMVT_BOTTOM_HAT_MASK_SIZE)(GetMaskSize());
            }
            set
            {
                if (SetMaskSize(value))
                    OnPropertyChanged("MaskSize");
            }
        }
        public unsafe DMVT_BOTTOM_HAT_MASK_SHAPE MaskShape
        {
            set
            {
                if (Module1.dmvtBottomHatParamSetMaskShape(mParam, (en_DMVT_FILTER_MASK_SHAPE) value) == 1)
                    OnPropertyChanged("MaskShape");
            }
        }
        /// <summary>
        /// Returns FilterProcess's result for this image, using the current locate source and this
        /// filter's parameter block.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage img)
        {
            return FilterProcess(img, GetLocateSource(), mParam);
        }

        /// <summary>
        /// When disposing, frees mParam, sets it to null and then runs base.Dispose(true) from
        /// finally. The false path runs only base.Dispose(false).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (mParam != null)
                        Module1.dmvtBottomHatParamFree(mParam);
                    mParam = null;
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
