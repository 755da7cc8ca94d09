/*
 * Wraps a native brightness filter whose settings live in the handle mParam. The constructors call
 * Initialize before anything touches that handle. RefBrightness and ParamSerializing both read or
 * write it. Execute runs the filter through FilterProcess on the ROI from GetLocateSource.
 * GetObjectData writes the parameter block as a length-prefixed byte blob and then the base
 * algorithm data, and the protected constructor reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    /// <summary>
    /// Brightness filter over an ROI. It owns one native parameter handle, and its settings persist
    /// as ParameterLen/Parameters.
    /// </summary>
    [Serializable]
    public partial class CDmvtBrightness : CDmvtFilterRoi
    {
        /// <summary>
        /// Raw native pointer with no managed owner; Dispose is the only place it is freed and
        /// nulled.
        /// </summary>
        [NonSerialized]
        private unsafe void* mParam;

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetRefBrightness(byte value)
        {

            // Any native return other than 1 is reported as false.
            return Module1.dmvtBrightnessParamSetRefValue(mParam, value) == 1;
        }

        /// <summary>
        /// Output must hold at least GetParamSerializingLen bytes or Marshal.Copy throws. The
        /// unmanaged buffer is freed on every path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            sbyte* NativeBuff;

            // The length is fetched on each call. A zero or negative length skips allocation and
            // returns false.
            int BuffSize = GetParamSerializingLen();

            IntPtr pNative = IntPtr.Zero;

            bool NativeRet = false;
            if ((output != null) && BuffSize > 0)
            {
                pNative = Marshal.AllocHGlobal(BuffSize);

                if (pNative != IntPtr.Zero)
                {
                    NativeBuff = (sbyte*)pNative.ToPointer();

                    if ((NativeBuff != null) && Module1.dmvtBrightnessParamSerializing(mParam, NativeBuff) == 1)
                    {
                        NativeRet = true;
                        IntPtr NativePtr = new IntPtr(NativeBuff);
                        // Exactly BuffSize bytes are copied, so any extra bytes at the end of a
                        // longer output array stay untouched.
                        Marshal.Copy(NativePtr, output, 0, BuffSize);
                    }
                }

            }

            // Freed whether or not the native serializing call succeeded.
            if (pNative != IntPtr.Zero)
                Marshal.FreeHGlobal(pNative);
            
            return NativeRet;

        }
        public CDmvtBrightness()
        {
            bool Initialized = false;

            try
            {
                Initialize();
                Initialized = true;
            }
            finally
            {
                // Only base cleanup runs here, since a failed Initialize leaves nothing of this
                // class to release.
                if (!Initialized)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// A fresh native block is created first. Stored parameters then overwrite it only when
        /// ParameterLen is positive and Parameters is present.
        /// </summary>
        protected CDmvtBrightness(SerializationInfo info,
        StreamingContext context)
        {
            bool Initialized = false;

            try
            {
                List<String> DataName;
                // Param is used only for its byte[] type in GetValue and is never null, so the
                // check below always passes.
                byte[] Param = new byte[0];
                byte[] Parameters = null;
                IDisposable Value;

                DataName = CloneSerializeInfo(info);


                // Runs before the name check, so even an info with no readable names yields a
                // usable object with default settings.
                Initialize();

                if (Param != null)
                {
                    // Returning here skips DeSerializeAlgoBaseData, so base algorithm data keeps
                    // its initialized values.
                    if (DataName == null)
                    {
                        Initialized = true;
                        return;
                    }

                    // Presence is tested first because GetValue throws for a missing entry.
                    if (DataName.IndexOf("ParameterLen") > -1)
                    {
                        int ParameterLen = 0;

                        int SerializeCount = (Int32)info.GetValue("ParameterLen", ParameterLen.GetType());

                        // GetObjectData writes ParameterLen 0 when there is nothing to store. In
                        // that case Parameters is never read and the defaults stay.
                        if (SerializeCount > 0)
                        {
                            if (DataName.IndexOf("Parameters") > -1)
                                Parameters = info.GetValue("Parameters", Param.GetType()) as byte[];

                            if (Parameters != null)
                                ParamDeSerializing(SerializeCount, Parameters);
                        }
                    }

                    // Restored after the parameters, matching the write order in GetObjectData.
                    DeSerializeAlgoBaseData(info, context);
                }
                if (DataName == null)
                {
                    Initialized = true;
                    return;
                }

                // The name list is disposed only if its runtime type implements IDisposable;
                // either way construction is then marked complete.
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
                // An exception thrown before Initialized is set runs this class's Dispose, which
                // releases mParam before the base handles.
                if (!Initialized)
                    Dispose(true);
            }
        }

        public byte RefBrightness
        {
            get
            {
                return GetRefBrightness();
            }
            set
            {
                // Notification fires only when the native setter returns 1.
                if (SetRefBrightness(value))
                    OnPropertyChanged("RefBrightness");
            }
        }

        /// <summary>
        /// Key names must match those the deserialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info,
        StreamingContext context)
        {
            if (info != null)
            {
                byte[] Data;
                int Size;
                Size = GetParamSerializingLen();
                // A zero or negative size writes ParameterLen 0 and no Parameters entry, which the
                // constructor then skips.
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

                // Written after the parameter entries, the same order in which the constructor
                // reads them back.
                SerializeAlgoBaseData(info, context);
            }

        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage img)
        {
            // The result is whatever FilterProcess returns; this method adds no checks of its own.
            return FilterProcess(img, GetLocateSource(), mParam);
        }

        /// <summary>
        /// Nulls the handle so that repeated disposal does not free it twice.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The free is skipped for a null handle, but the field is cleared either way.
                    if (mParam != null)
                        Module1.dmvtBrightnessParamFree(mParam);
                    mParam = null;
                }
                finally
                {
                    // Runs even if the native free throws, so base handles are still released.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
