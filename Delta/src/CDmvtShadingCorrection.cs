/*
 * Wraps a native shading-correction parameter block behind managed properties for a
 * region-of-interest filter. Each property setter forwards its value to a native setter, and
 * raises a change notification only when that call returns 1. Getters read values back through
 * accessor methods. A raw native block cannot be stored, so GetObjectData copies it out as a byte
 * array with its length, and the deserializing constructor calls Initialize before feeding those
 * bytes back in. Execute hands the block to FilterProcess together with the image, and Dispose
 * releases the block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Delta
{
    [Serializable]
    public unsafe partial class CDmvtShadingCorrection : CDmvtFilterRoi
    {
        /// <summary>
        /// Points to the native parameter block used by every setter, by serialization and by
        /// Execute. It is excluded from serialization because a raw pointer has no meaning in
        /// another process, and FreeParameter resets it to null after releasing it.
        /// </summary>
        [NonSerialized]
        private void* mParam;

        /// <summary>
        /// Clamps the level into 1..10 before passing it on, so 0 becomes 1 and 15 becomes 10.
        /// Returns true only when the native setter returns 1.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        private bool SetLevel(int level)
        {
            int clampedLevel;
            if (level < 1)
            {
                clampedLevel = 1;
            }
            else if (level > 10)
            {
                clampedLevel = 10;
            }
            else
            {
                clampedLevel = level;
            }
            return Module1.dmvtShadeCorrectionParamSetLevel(mParam, clampedLevel) == 1;
        }

        [return : MarshalAs(UnmanagedType.U1)]
        private bool SetNoise(byte value)
        {
            return Module1.dmvtShadeCorrectionParamSetNoise(mParam, value) == 1;
        }

        /// <summary>
        /// This and the other enum setters cast the managed enum straight to its native
        /// counterpart, so each pair of enums must keep matching underlying values.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        private bool SetMode(CDMVT_CORRECT_MODE mode)
        {
            return Module1.dmvtShadeCorrectionParamSetMode(mParam, (en_DMVT_SHADING_CORRECT_MODE) mode) == 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetFlawType(CDMVT_FLAW_COLOR type)
        {
            return Module1.dmvtShadeCorrectionParamSetFlawType(mParam, (en_DMVT_FLAW_COLOR)type) == 1;
        }

        [return : MarshalAs(UnmanagedType.U1)]
        private bool SetMaskSize(DMVT_SHADE_MASK_SIZE size)
        {
            return Module1.dmvtShadeCorrectionParamSetMaskSize(mParam, (en_DMVT_FILTER_MASK_TYPE) size) == 1;
        }

        /// <summary>
        /// Returns false without calling native code when output is null or the reported length is
        /// not positive. Otherwise it serializes into a temporary unmanaged buffer and copies
        /// exactly that many bytes into output. output must hold at least GetParamSerializingLen()
        /// bytes or Marshal.Copy throws, and GetObjectData sizes it to match.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        private bool ParamSerializing(byte[] output)
        {
            int paramSerializingLen = GetParamSerializingLen();
            bool result = false;
            IntPtr buffer = IntPtr.Zero;
            if ((output != null) && (paramSerializingLen > 0))
            {
                buffer = Module1.wi((uint) paramSerializingLen);
                if (buffer != IntPtr.Zero)
                {
                    sbyte* bufferAddr = (sbyte*) buffer.ToPointer();
                    if ((bufferAddr != null) && (Module1.dmvtShadeCorrectionParamSerializing(mParam, bufferAddr) == 1))
                    {
                        result = true;
                        IntPtr source = new IntPtr(bufferAddr);
                        Marshal.Copy(source, output, 0, paramSerializingLen);
                    }
                }
            }
            // The temporary buffer is released with FreeHGlobal whether or not native
            // serialization succeeded.
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the object from the ParameterLen and Parameters entries written by
        /// GetObjectData. Initialize runs before any stored value is applied, so a stream without
        /// parameters, or with ParameterLen 0, keeps the state Initialize set up.
        /// </summary>
        protected CDmvtShadingCorrection(SerializationInfo info, StreamingContext context)
        {
            bool success = false;
            try
            {
                // This empty array only supplies the byte[] type for the GetValue call.
                byte[] buffer = new byte[0];
                byte[] source = null;
                List<string> serializedItems = CloneSerializeInfo(info);
                Initialize();
                if (buffer != null)
                {
                    // With no entry list the constructor returns here, before
                    // DeSerializeAlgoBaseData, so the base data is not read from the stream.
                    if (serializedItems == null)
                    {
                        success = true;
                        return;
                    }
                    if (serializedItems.IndexOf("ParameterLen") > -1)
                    {
                        // Parameters are read only when ParameterLen is present and positive and a
                        // Parameters entry exists, and the stored length is passed along with the
                        // bytes.
                        int paramDataLen = (int) info.GetValue("ParameterLen", typeof(int));
                        if (paramDataLen > 0)
                        {
                            if (serializedItems.IndexOf("Parameters") > -1)
                            {
                                source = info.GetValue("Parameters", buffer.GetType()) as byte[];
                            }
                            if (source != null)
                            {
                                ParamDeSerializing(paramDataLen, source);
                            }
                        }
                    }
                    DeSerializeAlgoBaseData(info, context);
                }
                if (serializedItems == null)
                {
                    success = true;
                }
                else
                {
                    IDisposable disposable = serializedItems as IDisposable;
                    if (disposable == null)
                    {
                        success = true;
                    }
                    else
                    {
                        disposable.Dispose();
                        success = true;
                    }
                }
            }
            finally
            {
                // success stays false only when an exception escaped the try block.
                if (!success)
                {
                    Dispose(true);
                }
            }
        }

        public CDmvtShadingCorrection()
        {
            bool success = false;
            try
            {
                this.Initialize();
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Writes ParameterLen first, then the raw Parameters bytes when that length is positive,
        /// then the base data. When the length is zero only ParameterLen 0 is written, which makes
        /// the deserializing constructor skip the parameter read.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int paramSerializingLen = GetParamSerializingLen();
                if (paramSerializingLen > 0)
                {
                    info.AddValue("ParameterLen", paramSerializingLen);
                    byte[] buffer = new byte[paramSerializingLen];
                    if (buffer != null)
                    {
                        // A block that cannot be serialized fails the write rather than storing zeros.
                        if (!ParamSerializing(buffer))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameters", buffer, buffer.GetType());
                    }
                }
                else
                {
                    info.AddValue("ParameterLen", 0);
                }
                SerializeAlgoBaseData(info, context);
            }
        }

        public int Level
        {
            get
            {
                return GetLevel();
            }
            set
            {
                // An out-of-range value is clamped by SetLevel rather than rejected, and no Level
                // notification fires when the native call does not return 1.
                if (SetLevel(value))
                {
                    base.OnPropertyChanged("Level");
                }
            }
        }

        public byte Noise
        {
            get
            {
                return GetNoise();
            }
            set
            {
                if (SetNoise(value))
                {
                    base.OnPropertyChanged("Noise");
                }
            }
        }

        public CDMVT_FLAW_COLOR FlawType
        {
            get
            {
                return GetFlawType();
            }
            set
            {
                if (SetFlawType(value))
                {
                    base.OnPropertyChanged("FlawType");
                }
            }
        }

        public CDMVT_CORRECT_MODE Mode
        {
            get
            {
                return GetMode();
            }
            set
            {
                if (SetMode(value))
                {
                    base.OnPropertyChanged("Mode");
                }
            }
        }

        public DMVT_SHADE_MASK_SIZE MaskSize
        {
            get
            {
                return GetMaskSize();
            }
            set
            {
                if (SetMaskSize(value))
                {
                    base.OnPropertyChanged("MaskSize");
                }
            }
        }

        /// <summary>
        /// Runs the filter on img using the locate source and the current native parameters, and
        /// returns FilterProcess's result unchanged.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        public bool Execute(CDmvtImage img)
        {
            return FilterProcess(img, GetLocateSource(), mParam);
        }

        /// <summary>
        /// Setting mParam to null makes a repeated call, such as a second Dispose, skip the native
        /// free.
        /// </summary>
        private void FreeParameter()
        {
            if (mParam != null)
            {
                Module1.dmvtShadeCorrectionParamFree(mParam);
            }
            mParam = null;
        }

        /// <summary>
        /// The native block is freed only on the disposing path; the finalizer path goes straight
        /// to the base class. The finally makes the base Dispose run even if freeing the block
        /// throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    FreeParameter();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
    }
}
