/*
 * Wraps a native color-to-gray parameter block, a native bounding box and an output image, exposes
 * the extraction channel as a property, and copies or clones the output image on request.
 * Parameters round-trip through .NET serialization as a length plus a byte array: GetObjectData
 * fills the array through ParamSerializing, and the deserializing constructor passes it to
 * ParamDeSerializing after Initialize. Both constructors call Initialize first and dispose the
 * instance if construction does not finish. Dispose(true) releases the native handles and the
 * output image before the base class disposes.
 */
using System;
using System.Runtime.Serialization;

namespace Delta
{
    [Serializable]
    public partial class CDmvtColorToGray : CDmvtFilterBase
    {
        #region --- Handle ---



        /// <summary>
        /// Native handles belong to this instance and are released in ReleaseResources; after that
        /// they are null.
        /// </summary>
        [NonSerialized()] private unsafe void* mBbox;
        /// <summary>
        /// CloneOutput copies from this image, and ReleaseResources disposes it and sets it to
        /// null.
        /// </summary>
        [NonSerialized()] private CDmvtImage mOutputImage;
        [NonSerialized()] private unsafe void* mParam;

        

        #endregion --- Property Handle ---

        #region --- FunctionSerializeMember Methods ---


        /// <summary>
        /// Copies the native parameter block into output through a temporary unmanaged buffer of
        /// GetParamSerializingLen bytes. It returns false and leaves output untouched when output
        /// is null, the length is not positive, no buffer is obtained or the native call does not
        /// return 1. output must hold at least that many bytes, or Marshal.Copy throws.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            var mallocResult = new IntPtr();

            var parameterSerializingLen = this.GetParamSerializingLen();

            sbyte* buffer = null;

            var funcResult = false;

            mallocResult = IntPtr.Zero;

            if (output != null && parameterSerializingLen > 0)
            {
                var mallocHandle = Module1.wi((uint)parameterSerializingLen);

                mallocResult = mallocHandle;

                if (mallocHandle != IntPtr.Zero)
                {
                    buffer = (sbyte*)mallocResult.ToPointer();

                    if (buffer != null && 1 == Module1.dmvtColorToGrayParamSerializing(mParam, buffer))
                    {
                        funcResult = true;

                        var IntPtrTmp = new IntPtr(buffer);

                        System.Runtime.InteropServices.Marshal.Copy(IntPtrTmp, output, 0, parameterSerializingLen);
                    }
                }
                
            }

            // The buffer is freed whether or not the native call succeeded.
            if (mallocResult != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(mallocResult);
            }

            return funcResult;
        }

        /// <summary>
        /// The enum is cast numerically to the native type, so both enums must use the same values.
        /// The result is true only when the native call returns 1.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private unsafe bool SetExtractChannelType(DMVT_EXTRACT_CHANNEL_TYPE type)
        {


            var funcResult = false;

            if (1 == Module1.dmvtColorToGrayParamSetChannelType(mParam, (Delta.en_DMVT_EXTRACT_CHANNEL_TYPE)type))
            {
                funcResult = true;
            }


            return funcResult;
        }
        #endregion --- FunctionSerializeMember Methods ---

        #region --- constructor, destructor methods ---

        public CDmvtColorToGray()
        {
            // If Initialize throws, the flag stays false and the finally block disposes the base
            // part before the exception propagates.
            var firstBaseFinishInitialize = false;

            try
            {
                


                this.Initialize();

                firstBaseFinishInitialize = true;
            }
            finally
            {
                if (!firstBaseFinishInitialize)
                {
                        base.Dispose(true);
                }
            }        

        }



        /// <summary>
        /// Initialize runs before any value is read. Parameters are restored only when ParameterLen
        /// is present and positive and a Parameters entry is present, so a stream written with
        /// ParameterLen 0 leaves the parameters as Initialize set them.
        /// </summary>
        protected CDmvtColorToGray(SerializationInfo info, StreamingContext context)
        {
            var firstBaseFinishInitialize = false;
            try
            {
                // Names are checked in keyValueList before each GetValue, because GetValue throws
                // when an entry is absent.
                var keyValueList = CloneSerializeInfo(info);

                // emptyBytes only supplies the byte[] type that GetValue needs.
                var emptyBytes = new Byte[0];

                var parametersObj = null as object;

                this.Initialize();

                

                if (null != emptyBytes)
                {
                    if (null != keyValueList && -1 < keyValueList.IndexOf("ParameterLen"))
                    {
                        var tmpObj = new Int32();

                        int receivedParameterLen = (int)info.GetValue("ParameterLen", tmpObj.GetType());

                        if (0 < receivedParameterLen)
                        {
                            if (-1 < keyValueList.IndexOf("Parameters"))
                            {
                                parametersObj = info.GetValue("Parameters", emptyBytes.GetType());                                
                            }
                                                         
                            if (null != parametersObj)
                            {
                                this.ParamDeSerializing(receivedParameterLen, (byte[])parametersObj);
                            } 
                                
                        }
                                   
                    }                
             
                }

                // keyValueList is disposed only when its type implements IDisposable.
                if (null != keyValueList)
                {
                    var disposable = keyValueList as System.IDisposable;

                    if (null != disposable)
                    {
                        disposable.Dispose();
                    }
                }

                firstBaseFinishInitialize = true;
            }
            finally
            {
                // Any exception in the steps above leaves the flag false, so Dispose(true) runs
                // ReleaseResources on whatever has been allocated so far.
                if (!firstBaseFinishInitialize)
                {
                        Dispose(true);
                }
            }           
        }

        #endregion --- constructor, destructor methods ---

        #region --- GetObjectData Methods ---

        /// <summary>
        /// ParameterLen is always written, but Parameters only when the length is positive. For
        /// example, a length of 12 stores ParameterLen 12 and a 12-byte array, while 0 or a
        /// negative length stores ParameterLen 0 and no array, which the deserializing constructor
        /// treats as nothing to restore. A null info writes nothing.
        /// </summary>
        public unsafe override void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            if (null != info)
            {
             
                var parameters = null as byte[];

                int parameterLen = this.GetParamSerializingLen();
                if (0 < parameterLen)
                {
                    info.AddValue("ParameterLen", parameterLen);
       
                    parameters = new byte[parameterLen];

                    if (null != parameters)
                    {
                        // A block that cannot be serialized fails the write rather than storing zeros.
                        if (!this.ParamSerializing(parameters))
                            throw new SerializationException("the parameters cannot be serialized");

                        info.AddValue("Parameters", parameters, parameters.GetType());
                    }
                }
                else
                {
                    info.AddValue("ParameterLen", 0);
                }

            }

        }
        #endregion --- GetObjectData Methods ---

        #region --- property methods ---

        /// <summary>
        /// The getter reads the native value through GetExtractChannelType. The setter calls
        /// OnPropertyChanged only when the native set call reports success, so a rejected value
        /// sends no notification.
        /// </summary>
        public DMVT_EXTRACT_CHANNEL_TYPE Channel
        {
            get
            {

                return (DMVT_EXTRACT_CHANNEL_TYPE)this.GetExtractChannelType();
            }
            set
            {
                if (SetExtractChannelType(value))
                {
                    this.OnPropertyChanged("Channel");
                }

            }
        }
        #endregion --- property methods ---

        #region --- Public FunctionMember Methods ---

        /// <summary>
        /// Copies the current output into the caller's existing image through the output's native
        /// handle. It returns false when img is null, no output image is held, or CopyFrom returns
        /// false.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool CloneOutput(Delta.CDmvtImage img)
        {

            CDmvtImage imgTmp = null;

            var funcResult = false;

            if (null != img)
            {
                imgTmp = this.mOutputImage;

                if (null != imgTmp)
                {
                    funcResult = img.CopyFrom(imgTmp.GetHandle());
                }
            }

            return funcResult;
        }


        /// <summary>
        /// Returns a new image cloned from the output, or null when there is no output image or its
        /// Pitch or Height is not positive (for example, an output with Height 0).
        /// </summary>
        public CDmvtImage CloneOutput()
        {
            CDmvtImage funcResult = null;
            var tmpImg = this.mOutputImage;

            if (null != tmpImg && 0 < tmpImg.Pitch && 0 < mOutputImage.Height)
            {
                funcResult = tmpImg.Clone();
            }

            return funcResult;
        }


        #endregion --- Public FunctionMember Methods ---

        #region --- FunctionNonPublicMember Methods ---

        //---------------------------------------------------------------------------
        private unsafe void ReleaseResources()
        {
            // Frees the bounding box, then the parameter block, then disposes the output image,
            // setting each field to null right after, so a second call skips anything already
            // released.
            var handle = this.mBbox;

            CDmvtImage tmpOutImage = null;

            if (null != handle)
            {
                Module1.dmvtBBoxFree(handle);
                this.mBbox = null;
            }

            handle = mParam;
            if (null != handle)
            {
                Module1.dmvtColorToGrayParamFree(handle);
                this.mParam = null;
            }

            tmpOutImage = this.mOutputImage;
            if (null != tmpOutImage)
            {
                ((System.IDisposable)tmpOutImage).Dispose();
                this.mOutputImage = null;
            }


        }

        /// <summary>
        /// With disposing true, ReleaseResources runs first and base.Dispose(true) runs in the
        /// finally block, so the base part is disposed even if releasing throws. With false, only
        /// the base class is disposed.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        

        #endregion --- private method ---
    }
}
