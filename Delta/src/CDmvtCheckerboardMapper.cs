/*
 * Holds a native checkerboard-mapper parameter object and a native model behind raw pointers.
 * GetObjectData stores each as a size key and, when the size is positive, a byte array produced by
 * the native serializer. Dispose(true) frees the model first and then the parameter object.
 * Property changes are reported through PropertyChanged.
 */
namespace Delta
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    [Serializable]
    public partial class CDmvtCheckerboardMapper : Exception, ISerializable, INotifyPropertyChanged, IDisposable
    {
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raw pointers are NonSerialized; their content travels as the byte arrays that
        /// GetObjectData writes.
        /// </summary>
        [NonSerialized]
        private unsafe void* mParam;
        [NonSerialized]
        private unsafe void* mModel;

        /// <summary>
        /// Frees the model when it is present and nulls the field in every case, so repeated calls
        /// are harmless.
        /// </summary>
        private unsafe void ReleaseModel()
        {
            void* pModel = mModel;
            if (pModel != null)
            {
                Module1.dmvtCheckerboardMapperModelFree(pModel);
            }
            mModel = null;
        }

        /// <summary>
        /// Gets the length, lets the native serializer fill an unmanaged buffer of that size and
        /// copies it into output. Returns false when output is null, when the length is not
        /// positive, or when the native call does not return 1.
        /// </summary>
        private unsafe bool ParamSerializing(byte[] output)
        {
            bool ret = false;
            IntPtr ptr = IntPtr.Zero;
            int serializing_len = this.GetParamSerializingLen();
            if (output != null && serializing_len > 0)
            {
                ptr = Marshal.AllocHGlobal(serializing_len);
                if (ptr != IntPtr.Zero)
                {
                    sbyte* c_output = (sbyte*)ptr.ToPointer();
                    if (c_output != null && Module1.dmvtCheckerboardMapperParamSerializing(mParam, c_output) == 1)
                    {
                        ret = true;
                        IntPtr temp = new IntPtr(c_output);
                        Marshal.Copy(temp, output, 0, serializing_len);
                    }
                }
            }
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
            return ret;
        }

        /// <summary>
        /// Initialize runs before the property assignments, which are then applied in order:
        /// horizontal count, vertical count, block size.
        /// </summary>
        public CDmvtCheckerboardMapper(int horizontal_intersection_number, int vertical_intersection_number, float block_size) : base()
        {
            this.Initialize();
            this.HorIntersectionNum = horizontal_intersection_number;
            this.VerIntersectionNum = vertical_intersection_number;
            this.BlockSize = block_size;
        }

        public CDmvtCheckerboardMapper() : base()
        {
            this.Initialize();
        }

        /// <summary>
        /// Writes ParameterSize with the Parameter bytes, then ModelSize with the ShapeModel bytes.
        /// Each data key appears only when its size is positive, and a size of 0 marks it as
        /// absent.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int serializing_len = this.GetParamSerializingLen();
                if (serializing_len > 0)
                {
                    info.AddValue("ParameterSize", serializing_len);
                    byte[] carry_data = new byte[serializing_len];
                    if (carry_data != null)
                    {
                        if (!this.ParamSerializing(carry_data))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameter", carry_data, carry_data.GetType());
                    }
                }
                else
                {
                    info.AddValue("ParameterSize", 0);
                }
                // The model is written whether or not a parameter block was stored, so a reader
                // must check each size key on its own.
                int model_serializing_len = this.GetModelSerializingLen();

                if (model_serializing_len > 0)
                {
                    info.AddValue("ModelSize", model_serializing_len);
                    byte[] carry_data = new byte[model_serializing_len];
                    if (carry_data != null)
                    {
                        if (!this.ModelSerializing(carry_data))
                            throw new SerializationException("the model cannot be serialized");
                        info.AddValue("ShapeModel", carry_data, carry_data.GetType());
                    }
                }
                else
                {
                    info.AddValue("ModelSize", 0);
                }
            }
        }

        virtual protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The model is released before the parameter object. A call with disposing set to false
        /// frees neither.
        /// </summary>
        virtual protected unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseModel();
                void* pParam = this.mParam;
                if (pParam != null)
                {
                    Module1.dmvtCheckerboardMapperParamFree(pParam);
                    mParam = null;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
