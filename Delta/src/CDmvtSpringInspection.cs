/*
 * Wraps a native spring-inspection parameter object and a native output object, both held as raw
 * pointers, and exposes the parameters as properties that forward to Module1 native calls. Each
 * setter raises PropertyChanged only when the native call returns 1. The first-peak and
 * second-peak ignore settings are stored natively as position/count pairs, so each setter reads
 * the current pair and writes both values back. For serialization the native parameters are turned
 * into a byte block. Dispose frees both native objects.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Delta
{
    /// <summary>
    /// CDmvtSpringInspection class
    /// </summary>
    [Serializable()]
    public partial class CDmvtSpringInspection : Exception, ISerializable, INotifyPropertyChanged, IDisposable
    {
        #region Members
        /// <summary>
        /// Native parameter object passed to every parameter call; serialization carries its bytes
        /// instead of the pointer, and it is null after disposal.
        /// </summary>
        [NonSerialized()]
        private unsafe void* mParam;
        /// <summary>
        /// Native output object; it is only freed here, in ExplicitDispose.
        /// </summary>
        [NonSerialized()]
        private unsafe void* mOutput;

        #endregion

        #region Property
        public virtual event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Write-only: the value is cast to the native enum, and listeners are notified only when
        /// the native call reports 1.
        /// </summary>
        public unsafe CDMVT_SPRING_PEAK_DIR PeakDir
        {
            set
            {
                if (Module1.dmvtSpringInspectionParamSetPeakDir(mParam, (en_DMVT_SPRING_PEAK_DIR)value) == 1)
                    OnPropertyChanged("PeakDir");
            }
        }
        /// <summary>
        /// Position half of the first-peak pair; the getter fetches the whole pair and returns only
        /// the position.
        /// </summary>
        public CDMVT_SPRING_IGNORE_POS FirstPeakIgnorePos
        {
            get
            {
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                ushort count = 0;

                GetFirstPeakParam(out dir, out count);
                return dir;
            }
            // The current count is read first so that writing a new position sends the existing
            // count back unchanged, because the native setter always takes both values.
            set
            {
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                ushort count = 0;

                GetFirstPeakParam(out dir, out count);
                dir = value;
                if (SetFirstPeakParam(value, count))
                    OnPropertyChanged("FirstPeakIgnorePos");
            }
        }
        public ushort FirstPeakIgnoreNum
        {
            get
            {
                ushort count = 0;
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                GetFirstPeakParam(out dir, out count);
                return count;
            }
            // The current position is fetched first so that changing the count keeps the stored
            // position.
            set
            {
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                ushort count = 0;

                GetFirstPeakParam(out dir, out count);
                count = value;
                if (SetFirstPeakParam(dir, value))
                    OnPropertyChanged("FirstPeakIgnoreNum");
            }
        }
        /// <summary>
        /// Same pair scheme as the first peak, but through the second-peak native getter and
        /// setter.
        /// </summary>
        public CDMVT_SPRING_IGNORE_POS SecondPeakIgnorePos
        {
            get
            {
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                ushort count = 0;

                GetSecondPeakParam(out dir, out count);
                return dir;
            }
            set
            {
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                ushort count = 0;
                GetSecondPeakParam(out dir, out count);
                dir = value;
                if (SetSecondPeakParam(value, count))
                    OnPropertyChanged("SecondPeakIgnorePos");
            }
        }
        public ushort SecondPeakIgnoreNum
        {
            get
            {
                ushort count = 0;
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                GetSecondPeakParam(out dir, out count);
                return count;
            }
            set
            {
                CDMVT_SPRING_IGNORE_POS dir = CDMVT_SPRING_IGNORE_POS.Start;
                ushort count = 0;
                GetSecondPeakParam(out dir, out count);
                count = value;
                if (SetSecondPeakParam(dir, value))
                    OnPropertyChanged("SecondPeakIgnoreNum");
            }
        }
        #endregion

        #region Methods
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe Boolean ParamSerializing(Byte[] output)
        {
            sbyte* pMemory;
            IntPtr pMem;
            // If output is null or len is zero or negative, nothing is allocated and the method
            // returns false.
            int len = GetParamSerializingLen();

            Boolean bRet = false;
            pMem = IntPtr.Zero;

            if (output != null && len > 0)
            {
                pMem = Module1.wi((uint)len);
                if (pMem != IntPtr.Zero)
                {
                    pMemory = (sbyte*)pMem.ToPointer();
                    if ((pMemory != null) && Module1.dmvtSpringInspectionParamSerializing(mParam, pMemory) == 1)
                    {

                        bRet = true;
                        IntPtr source = new IntPtr(pMemory);
                        // Copies exactly len bytes, so output must hold at least len bytes or
                        // Marshal.Copy throws; GetObjectData sizes its array to len.
                        Marshal.Copy(source, output, 0, len);
                    }
                }
            }
            // The temporary buffer is released on both the success and the failure paths.
            if (pMem != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pMem);
            }
            return bRet;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe Boolean SetFirstPeakParam(CDMVT_SPRING_IGNORE_POS dir, ushort count)
        {
            // True only when the native setter returns 1; any other code counts as failure.
            return Module1.dmvtSpringInspectionParamSetFirstPeak(mParam, (en_DMVT_SPRING_PEAK_IGNORE_DIR)dir, count) == 1;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe Boolean SetSecondPeakParam(CDMVT_SPRING_IGNORE_POS dir, ushort count)
        {
            return Module1.dmvtSpringInspectionParamSetSecondPeak(mParam, (en_DMVT_SPRING_PEAK_IGNORE_DIR)dir, count) == 1;
        }
        /// <summary>
        /// Writes "ParameterLen" and, when it is positive, a "Parameters" byte array of that
        /// length. For example, a length of 0 stores only ParameterLen = 0.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int len = GetParamSerializingLen();
                if (len > 0)
                {
                    info.AddValue("ParameterLen", len);
                    Byte[] pData = new Byte[len];
                    if (pData != null)
                    {
                        // A failed native serialization is raised as an exception instead of
                        // storing a partial array.
                        if (!ParamSerializing(pData))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameters", pData, pData.GetType());
                    }
                }
                else
                {
                    info.AddValue("ParameterLen", 0);
                }
            }
        }
        /// <summary>
        /// Frees each native object that is present and then nulls its pointer, so a second call
        /// does nothing.
        /// </summary>
        private unsafe void ExplicitDispose()
        {
            if (this.mParam != null)
            {
                Module1.dmvtSpringInspectionParamFree(this.mParam);
            }
            this.mParam = null;
            if (this.mOutput != null)
            {
                Module1.dmvtSpringInspectionOutputFree(this.mOutput);
            }
            this.mOutput = null;
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native memory is freed only when disposing is true; with false this method does
            // nothing.
            if (disposing)
                ExplicitDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the native objects have already been released by
            // Dispose(true).
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
