/*
 * A contrast enhancement filter built on CDmvtFilterRoi that holds one native param block in
 * mParam. Both constructors run Initialize inside try/finally and release what was made if it
 * throws. Serialization writes the block's length and bytes followed by the base region data, and
 * the serialization constructor reads them back in that layout. Alpha reads and writes the block
 * natively and raises a property change only when the native setter accepts the value. Execute
 * runs the filter with the block as it currently stands.
 */
using System;
using System.Runtime.Serialization;

namespace Delta
{
    /// <summary>
    /// Contrast filter over a region; Alpha is the enhancement factor and base region data is
    /// serialized alongside the parameters.
    /// </summary>
    [Serializable]
    public partial class CDmvtContrastEnhancement : Delta.CDmvtFilterRoi
    {
        #region --- Handle ---

        #region ---FunctionDirectHandleOpration ---

        /// <summary>
        /// The native parameter block, created by Initialize and freed by ReleaseResources; it
        /// takes part in serialization only as the bytes GetObjectData writes.
        /// </summary>
        [NonSerialized()] private unsafe void* mParam;

        #endregion --- FunctionDirectHandleOpration ---

        
        #endregion --- Property Handle ---

        #region --- FunctionSerializeMember Methods ---


        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private unsafe bool SetAlpha(float alpha)
        {
            var funcResult = false;

            // Success only when the native setter returns 1; any other return leaves funcResult
            // false.
            if (1 == Module1.dmvtContrastEnhancementParamSetAlpha(this.mParam, alpha))
            {
                funcResult = true;
            }

            return funcResult;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            var mallocResult = new IntPtr();

            // The length is read first, and both the buffer and the copy use it, so output must
            // hold at least that many bytes.
            var parameterSerializingLen = this.GetParamSerializingLen();

            sbyte* buffer = null;

            var funcResult = false;

            mallocResult = IntPtr.Zero;

            // A null output or a length of 0 or less skips the native work entirely and returns
            // false.
            if (output != null && parameterSerializingLen > 0)
            {
                // The scratch buffer comes from Module1.wi and is released with FreeHGlobal below.
                var mallocHandle = Module1.wi((uint)parameterSerializingLen);

                mallocResult = mallocHandle;

                if (mallocHandle != IntPtr.Zero)
                {
                    buffer = (sbyte*)mallocResult.ToPointer();

                    // Bytes reach output only after the native serializer returns 1; on failure
                    // output is left as it was.
                    if (buffer != null && 1 == Module1.dmvtContrastEnhancementParamSerializing(mParam, buffer))
                    {
                        funcResult = true;

                        var IntPtrTmp = new IntPtr(buffer);

                        System.Runtime.InteropServices.Marshal.Copy(IntPtrTmp, output, 0, parameterSerializingLen);
                    }
                }
                
            }

            // Freed on every path so a failed native call does not leak the allocation.
            if (mallocResult != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(mallocResult);
            }

            return funcResult;
        }
        #endregion --- FunctionSerializeMember Methods ---

        #region --- constructor, destructor methods ---

        public CDmvtContrastEnhancement()
        {
            // On an Initialize failure the base is disposed so no half-built native state remains.
            var firstBaseFinishInitialize = false;
            try
            {
                


                this.Initialize();

                // Set only once Initialize has returned. An OutOfMemoryException from Initialize
                // leaves the flag false, so the finally releases the base and the exception still
                // propagates.
                firstBaseFinishInitialize = true;
            }
            finally
            {
                if (!firstBaseFinishInitialize)
                {
                        // base.Dispose(true) bypasses this class's override; mParam is null at
                        // this point, since Initialize throws only after storing a null handle.
                        base.Dispose(true);
                }
            }
            

        }

        protected CDmvtContrastEnhancement(SerializationInfo info, StreamingContext context)
        {
            var firstBaseFinishInitialize = false;

            try
            {
                // Default used when "ParameterLen" is absent, which skips parameter restoration.
                const int parameterLen = 0;

                // keyValueList is searched for a name before each GetValue, because
                // SerializationInfo.GetValue throws for a name it does not hold.
                var keyValueList = CloneSerializeInfo(info);

                var receivedParameterLen = parameterLen;

                var parametersObj = null as object;
               
         
                // emptyBytes is used only for its type, byte[], in GetValue.
                var emptyBytes = new Byte[0];           

                // Creates mParam before parameters are deserialized into it.
                this.Initialize();

                if (null != emptyBytes)
                {
                    if (null != keyValueList)
                    {
                        if (-1 < keyValueList.IndexOf("ParameterLen"))
                        {
                            var tmpObj = new Int32();

                            receivedParameterLen = (int)info.GetValue("ParameterLen", tmpObj.GetType());

                            // Nonpositive lengths skip restoring; the parameters keep their
                            // Initialize defaults.
                            if (0 < receivedParameterLen)
                            {
                                if (-1 < keyValueList.IndexOf("Parameters"))
                                {
                                    // A missing Parameters entry leaves parametersObj null, and
                                    // then nothing is deserialized.
                                    parametersObj = info.GetValue("Parameters", emptyBytes.GetType());
                                }
                                                         
                                if (null != parametersObj)
                                {
                                    // For example, ParameterLen 12 with a 12-byte Parameters array
                                    // passes that length and those bytes to ParamDeSerializing.
                                    this.ParamDeSerializing(receivedParameterLen, (byte[])parametersObj);
                                } 
                                
                            }
                                   
                        }

                        // Base region data is restored whenever a key list exists, even without
                        // parameters, mirroring GetObjectData.
                        DeSerializeAlgoBaseData(info, context);
                    }
                }

                if (null != keyValueList)
                {
                    // keyValueList is disposed only when its type implements IDisposable.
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
                if (!firstBaseFinishInitialize)
                {
                        // This Dispose(true) goes through the override, so an mParam that
                        // Initialize already made is freed along with the base.
                        Dispose(true);
                }
            }
           


        }

        #endregion --- constructor, destructor methods ---

        #region --- property methods ---

        public float Alpha
        {
            get{ return this.GetAlpha(); }
            set
            {
                // A rejected value raises no PropertyChanged and throws nothing.
                if (SetAlpha(value))
                {
                    this.OnPropertyChanged("Alpha");
                }
            }
        }
        #endregion --- property methods ---

        #region --- GetObjectData Methods ---

        /// <summary>
        /// Parameter length is always written; base data is appended after so the deserializing
        /// constructor finds both.
        /// </summary>
        public unsafe override void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            // A null info writes nothing and throws nothing.
            if (null != info)
            {

                var parameters = null as byte[];

                int parameterLen = this.GetParamSerializingLen();
                // A length of 0 writes ParameterLen 0 and no Parameters entry, which the
                // constructor reads as keeping the Initialize defaults.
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

                this.SerializeAlgoBaseData(info, context);
            }

        }
        #endregion --- GetObjectData Methods ---

        #region --- Public FunctionMember Methods ---
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Execute(Delta.CDmvtImage img)
        {
            // The locate source is fetched again on every call, so each run uses the current one.
            var locSource = this.GetLocateSource();   

           

            // Runs with the current locate source and mParam, so Alpha changes apply to the next
            // call.
            var funcResult = FilterProcess(img, locSource, this.mParam);

            return funcResult;
        }

        #endregion --- Public FunctionMember Methods ---

        #region --- FunctionNonPublicMember Methods ---

        //---------------------------------------------------------------------------
        private unsafe void ReleaseResources()
        {
            // mParam is nulled even if it was already null, making repeated calls harmless.
            var handle = this.mParam;

            if (null != handle)
            {
                Module1.dmvtContrastEnhancementParamFree(handle);
            }

            this.mParam = null;
        }

        /// <summary>
        /// Own parameters are freed before the base releases its region resources.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // try/finally makes sure the base is released even if freeing mParam throws.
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
