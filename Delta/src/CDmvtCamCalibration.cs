/*
 * Wraps six native camera-calibration objects, each held as a raw pointer: warp, table and feature
 * parameters, plus table, feature and warp outputs. Every constructor first runs
 * InitCamCalibrationParam, which nulls the pointers, calls CreateParam and then applies defaults
 * through the property setters. The setters push values into the native parameters and raise
 * PropertyChanged. Serialization turns native objects into byte arrays under a size key and a data
 * key, in the order feature parameter, feature output, table parameter, table output, warp
 * parameter, and the deserializing constructor reads them back in that same order. Dispose(true)
 * frees every native object still set.
 */
namespace Delta
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    [Serializable]
    public partial class CDmvtCamCalibration : Exception, ISerializable, INotifyPropertyChanged, IDisposable
    {
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Native handles are NonSerialized because a raw pointer has no meaning after
        /// deserialization; their content travels instead as the byte arrays that GetObjectData
        /// writes.
        /// </summary>
        [NonSerialized]
        private unsafe void* mWarpParam;

        [NonSerialized]
        private unsafe void* mTableParam;

        [NonSerialized]
        private unsafe void* mFeatureParam;

        [NonSerialized]
        private unsafe void* mWarpOutput;

        [NonSerialized]
        private unsafe void* mTableOutput;

        [NonSerialized]
        private unsafe void* mFeatureOutput;

        /// <summary>
        /// Frees each parameter object that is set and nulls its field, so a second call, or a call
        /// after partial setup, frees nothing twice.
        /// </summary>
        private unsafe void ReleaseParam()
        {
            if (mWarpParam != null)
            {
                Module1.dmvtCamCaliWarpParamFree(mWarpParam);
                mWarpParam = null;
            }
            if (mTableParam != null)
            {
                Module1.dmvtCamCaliTableParamFree(mTableParam);
                mTableParam = null;
            }
            if (mFeatureParam != null)
            {
                Module1.dmvtCamCaliFeatureParamFree(mFeatureParam);
                mFeatureParam = null;
            }
        }

        /// <summary>
        /// Same free-then-null pattern as ReleaseParam, applied to the three output objects.
        /// </summary>
        private unsafe void ReleaseOutput()
        {
            if (mWarpOutput != null)
            {
                Module1.dmvtCamCaliWarpOutputFree(mWarpOutput);
                mWarpOutput = null;
            }
            if (mTableOutput != null)
            {
                Module1.dmvtCamCaliTableOutputFree(mTableOutput);
                mTableOutput = null;
            }
            if (mFeatureOutput != null)
            {
                Module1.dmvtCamCaliFearureOutputFree(mFeatureOutput);
                mFeatureOutput = null;
            }
        }

        /// <summary>
        /// The pointers are nulled before CreateParam so the release methods can tell unset handles
        /// from live ones. CreateParam must run before the defaults below, because each setter
        /// hands mFeatureParam or mTableParam to native calls. The defaults are 13 by 9
        /// intersections, a block size of 5 and CAM calibration. They go through the setters, so
        /// they are clamped like any other assignment.
        /// </summary>
        private unsafe void InitCamCalibrationParam()
        {
            this.mWarpParam = null;
            this.mTableParam = null;
            this.mFeatureParam = null;
            this.mWarpOutput = null;
            this.mTableOutput = null;
            this.mFeatureOutput = null;

            CreateParam();
            this.HorIntersectionNum = 13;
            this.VerIntersectionNum = 9;
            this.BlockSize = 5f;
            this.CalibrationType = DMVT_CAM_CALI_TYPE.CAM;
        }

        /// <summary>
        /// Returns true only when both counts are positive and the native call returns 1. The
        /// setters in this file ignore the result, so a rejected pair raises no error.
        /// </summary>
        private unsafe bool SetFeatureParam(int nc, int nr)
        {
            if ((nc > 0) && (nr > 0) && (Module1.dmvtCamCaliFeatureParamSet((uint)nc, (uint)nr, mFeatureParam) == 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the byte length, lets the native side write into an unmanaged buffer of that size,
        /// then copies it into output, which must hold at least that many bytes. Returns false when
        /// output is null, when the length is zero or negative, or when the native call does not
        /// return 1. The buffer is freed on the success path and on each of these false paths.
        /// </summary>
        private unsafe bool WarpParamSerializing(byte[] output)
        {
            bool result = false;
            IntPtr ptr = IntPtr.Zero;
            int serializing_len = GetWarpParamSerializingLen();
            if (output != null && serializing_len > 0)
            {
                ptr = Marshal.AllocHGlobal(serializing_len);
                if (ptr != IntPtr.Zero)
                {
                    sbyte* c_output = (sbyte*)ptr.ToPointer();
                    if (c_output != null && Module1.dmvtCamCaliParamSerializing(mWarpParam, c_output) == 1)
                    {
                        result = true;
                        IntPtr temp = new IntPtr(c_output);
                        Marshal.Copy(temp, output, 0, serializing_len);
                    }
                }
            }
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
            return result;
        }

        /// <summary>
        /// Same buffer-and-copy pattern as WarpParamSerializing, applied to the table parameter.
        /// </summary>
        private unsafe bool TableParamSerializing(byte[] output)
        {
            bool result = false;
            IntPtr ptr = IntPtr.Zero;
            int serializing_len = GetTableParamSerializingLen();
            if (output != null && serializing_len > 0)
            {
                ptr = Marshal.AllocHGlobal(serializing_len);
                if (ptr != IntPtr.Zero)
                {
                    sbyte* c_output = (sbyte*)ptr.ToPointer();
                    if (c_output != null && Module1.dmvtCamCaliParamSerializing(mTableParam, c_output) == 1)
                    {
                        result = true;
                        IntPtr temp = new IntPtr(c_output);
                        Marshal.Copy(temp, output, 0, serializing_len);
                    }
                }
            }
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
            return result;
        }

        /// <summary>
        /// Same pattern, but the table output goes through the output serializer instead of the
        /// parameter serializer.
        /// </summary>
        private unsafe bool TableOutputSerializing(byte[] output)
        {
            bool result = false;
            IntPtr ptr = IntPtr.Zero;
            int serializing_len = GetTableOutputSerializingLen();
            if (output != null && serializing_len > 0)
            {
                ptr = Marshal.AllocHGlobal(serializing_len);
                if (ptr != IntPtr.Zero)
                {
                    sbyte* c_output = (sbyte*)ptr.ToPointer();
                    if (c_output != null && Module1.dmvtCamCaliOutputSerializing(mTableOutput, c_output) == 1)
                    {
                        result = true;
                        IntPtr temp = new IntPtr(c_output);
                        Marshal.Copy(temp, output, 0, serializing_len);
                    }
                }
            }
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
            return result;
        }

        /// <summary>
        /// Same pattern for the feature parameter, through the parameter serializer.
        /// </summary>
        private unsafe bool FeatureParamSerializing(byte[] output)
        {
            bool result = false;
            IntPtr ptr = IntPtr.Zero;
            int serializing_len = this.GetFeatureParamSerializingLen();
            if (output != null && serializing_len > 0)
            {
                ptr = Marshal.AllocHGlobal(serializing_len);
                if (ptr != IntPtr.Zero)
                {
                    sbyte* c_output = (sbyte*)ptr.ToPointer();
                    if (c_output != null && Module1.dmvtCamCaliParamSerializing(mFeatureParam, c_output) == 1)
                    {
                        result = true;
                        IntPtr temp = new IntPtr(c_output);
                        Marshal.Copy(temp, output, 0, serializing_len);
                    }
                }
            }
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
            return result;
        }

        /// <summary>
        /// Same pattern for the feature output, through the output serializer.
        /// </summary>
        private unsafe bool FeatureOutputSerializing(byte[] output)
        {
            bool result = false;
            IntPtr ptr = IntPtr.Zero;
            int serializing_len = this.GetFeatureOutputSerializingLen();
            if (output != null && serializing_len > 0)
            {
                ptr = Marshal.AllocHGlobal(serializing_len);
                if (ptr != IntPtr.Zero)
                {
                    sbyte* c_output = (sbyte*)ptr.ToPointer();
                    if (c_output != null && Module1.dmvtCamCaliOutputSerializing(mFeatureOutput, c_output) == 1)
                    {
                        result = true;
                        IntPtr temp = new IntPtr(c_output);
                        Marshal.Copy(temp, output, 0, serializing_len);
                    }
                }
            }
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
            return result;
        }

        /// <summary>
        /// Writes WarpParameterSize. WarpParameter is written only when that size is positive, so a
        /// stored size of 0 means no data key follows. If the native side reports a length but
        /// cannot fill it, this throws SerializationException instead of storing a partial array.
        /// </summary>
        private void SerializeWarpParam(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int serializing_len = this.GetWarpParamSerializingLen();
                if (serializing_len > 0)
                {
                    info.AddValue("WarpParameterSize", serializing_len);
                    byte[] carry_data = new byte[serializing_len];
                    if (carry_data != null)
                    {
                        if (!this.WarpParamSerializing(carry_data))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("WarpParameter", carry_data, carry_data.GetType());
                    }
                }
                else
                {
                    info.AddValue("WarpParameterSize", 0);
                }
            }
        }

        /// <summary>
        /// Writes TableParameterSize and, when that size is positive, the TableParameter bytes. A
        /// failed native serialization throws SerializationException.
        /// </summary>
        private void SerializeTableParam(SerializationInfo info, StreamingContext context)
        {
            int serializing_len = this.GetTableParamSerializingLen();
            if (serializing_len > 0)
            {
                info.AddValue("TableParameterSize", serializing_len);
                byte[] carry_data = new byte[serializing_len];
                if (carry_data != null)
                {
                    if (!this.TableParamSerializing(carry_data))
                        throw new SerializationException("the parameters cannot be serialized");
                    info.AddValue("TableParameter", carry_data, carry_data.GetType());
                }
            }
            else
            {
                info.AddValue("TableParameterSize", 0);
            }
        }

        /// <summary>
        /// Writes TableOutputSize and, when that size is positive, the TableOutput bytes. A failed
        /// native serialization throws SerializationException.
        /// </summary>
        private void SerializeTableOutput(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int serializing_len = this.GetTableOutputSerializingLen();
                if (serializing_len > 0)
                {
                    info.AddValue("TableOutputSize", serializing_len);
                    byte[] carry_data = new byte[serializing_len];
                    if (carry_data != null)
                    {
                        if (!this.TableOutputSerializing(carry_data))
                            throw new SerializationException("the output cannot be serialized");
                        info.AddValue("TableOutput", carry_data, carry_data.GetType());
                    }
                }
                else
                {
                    info.AddValue("TableOutputSize", 0);
                }
            }
        }

        /// <summary>
        /// Writes FeatureParameterSize and, when that size is positive, the FeatureParameter bytes.
        /// </summary>
        private void SerializeFeatureParam(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int serializing_len = this.GetFeatureParamSerializingLen();
                if (serializing_len > 0)
                {
                    info.AddValue("FeatureParameterSize", serializing_len);
                    byte[] carry_data = new byte[serializing_len];
                    if (carry_data != null)
                    {
                        if (!this.FeatureParamSerializing(carry_data))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("FeatureParameter", carry_data, carry_data.GetType());
                    }
                }
                else
                {
                    info.AddValue("FeatureParameterSize", 0);
                }
            }
        }

        /// <summary>
        /// Writes FeatureOutputSize and, when that size is positive, the FeatureOutput bytes.
        /// </summary>
        private void SerializeFeatureOutput(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int serializing_len = this.GetFeatureOutputSerializingLen();
                if (serializing_len > 0)
                {
                    info.AddValue("FeatureOutputSize", serializing_len);
                    byte[] carry_data = new byte[serializing_len];
                    if (carry_data != null)
                    {
                        if (!this.FeatureOutputSerializing(carry_data))
                            throw new SerializationException("the output cannot be serialized");
                        info.AddValue("FeatureOutput", carry_data, carry_data.GetType());
                    }
                }
                else
                {
                    info.AddValue("FeatureOutputSize", 0);
                }
            }
        }

        /// <summary>
        /// Native objects are first created with defaults and then overwritten from info, in the
        /// same order GetObjectData wrote them.
        /// </summary>
        protected CDmvtCamCalibration(SerializationInfo info, StreamingContext context) : base()
        {
            this.InitCamCalibrationParam();
            this.DeSerializeFeatureParam(info, context);
            this.DeSerializeFeatureOutput(info, context);
            this.DeSerializeTableParam(info, context);
            this.DeSerializeTableOutput(info, context);
            this.DeSerializeWarpParam(info, context);
        }

        /// <summary>
        /// The horizontal count is set before the vertical one, so it is clamped against the
        /// vertical count that GetFeatureParam reports at that moment, not against the value passed
        /// here. For example, starting from 13 by 9, arguments 7 and 5 give horizontal 9 (7 is not
        /// above 9) and vertical 7 (5 is raised to 7).
        /// </summary>
        public CDmvtCamCalibration(int horizontal_intersection_number, int vertical_intersection_number, float block_size)
        {
            this.InitCamCalibrationParam();
            this.HorIntersectionNum = horizontal_intersection_number;
            this.VerIntersectionNum = vertical_intersection_number;
            this.BlockSize = block_size;
        }

        public CDmvtCamCalibration() : base()
        {
            this.InitCamCalibrationParam();
        }

        /// <summary>
        /// The key order must match the deserializing constructor: feature parameter, feature
        /// output, table parameter, table output, warp parameter.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            this.SerializeFeatureParam(info, context);
            this.SerializeFeatureOutput(info, context);
            this.SerializeTableParam(info, context);
            this.SerializeTableOutput(info, context);
            this.SerializeWarpParam(info, context);
        }

        public int HorIntersectionNum
        {
            get
            {
                // 13 and 9 are the starting values passed by ref to GetFeatureParam, and they are
                // what this getter returns if that call leaves them unchanged.
                int horNum = 13, verNum = 9;
                GetFeatureParam(ref horNum, ref verNum);
                return horNum;
            }
            set
            {
                int temp;
                int horNum = 13, verNum = 9;
                GetFeatureParam(ref horNum, ref verNum);
                // The new value is raised to at least 7 and then to at least the current vertical
                // count. With 13 by 9 stored, 5 and 8 both become 9, while 15 stays 15.
                temp = (value >= 7) ? value : 7;
                if (temp <= verNum)
                {
                    temp = verNum;
                }
                // An even result is dropped and the current horizontal count is kept. With 13
                // stored, 12 leaves it at 13.
                temp = (temp % 2 != 0) ? (temp) : (horNum);
                horNum = temp;
                // The result of SetFeatureParam is ignored, and PropertyChanged is raised even
                // when the native call rejects the pair.
                this.SetFeatureParam(horNum, verNum);
                this.OnPropertyChanged("HorIntersectionNum");
            }
        }

        public int VerIntersectionNum
        {
            get
            {
                int horNum = 13, verNum = 9;
                GetFeatureParam(ref horNum, ref verNum);
                return verNum;
            }
            set
            {
                int temp, verNum;
                int horNum = 13;
                verNum = 9;
                temp = value;
                this.GetFeatureParam(ref horNum, ref verNum);
                // The new value is raised to at least 7 and then capped at the current horizontal
                // count. With 13 by 9 stored, 3 becomes 7 and 20 becomes 13.
                temp = (value >= 7) ? temp : 7;
                if (temp >= horNum)
                {
                    temp = horNum;
                }
                // An even result keeps the current vertical count. With 9 stored, 10 leaves it at
                // 9.
                temp = (temp % 2 != 0) ? (temp) : (verNum);
                verNum = temp;
                this.SetFeatureParam(horNum, verNum);
                this.OnPropertyChanged("VerIntersectionNum");
            }
        }

        public unsafe float BlockSize
        {
            set
            {
                // Any value not above 1e-20 falls back to 0.01, and that includes zero, negatives
                // and NaN, since each of these makes the comparison false.
                float block = 0.01f;
                if (value > 1e-20)
                {
                    block = value;
                }
                Module1.dmvtCamCaliTableBlockSizeSet(mTableParam, block);
                // ApplyFeature runs after every table change, so block size and calibration type
                // are reapplied through the same path.
                this.ApplyFeature();
                this.OnPropertyChanged("BlockSize");
            }
        }

        public unsafe DMVT_CAM_CALI_TYPE CalibrationType
        {
            set
            {
                // The managed enum is passed to the native enum by its numeric value, so both
                // enums must keep matching values.
                Module1.dmvtCamCaliTableCalibrationTypeSet(this.mTableParam, (en_DMVT_CALI_TYPE)value);
                this.ApplyFeature();
                this.OnPropertyChanged("CalibrationType");
            }
        }

        public CDmvtImage GetDeWarpImage(CDmvtImage img)
        {
            // Returns null when RunWarp reports failure; otherwise it returns the image taken from
            // GetWarpImage.
            if (this.RunWarp(img))
            {
                return this.GetWarpImage();
            }
            return null;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        virtual protected void OnPropertyChanged(string propertyName)
        {
            // The handler is read into a local once, so a subscriber that leaves between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native objects are freed only when disposing is true; a call with false releases
            // nothing.
            if (disposing)
            {
                this.ReleaseParam();
                this.ReleaseOutput();
            }
        }
    }

}
