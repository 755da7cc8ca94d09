/*
 * Wraps the native parameter block of an erosion filter, held in mParam, behind managed
 * properties, binary serialization and disposal. The ScanDir and MaskSize setters pass values to
 * native setters and raise a change notification only when the native call returns 1. The getters
 * cast the results of GetScanDir and GetMaskSize. GetObjectData stores the block as a length plus
 * a byte array, followed by the base data, and the deserialization constructor reads the same keys
 * back before handing the bytes to ParamDeSerializing. Execute passes the block to FilterProcess,
 * and Dispose frees it before the base class disposes.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Delta
{
    /// <summary>
    /// 腐蚀处理参数类，继承自滤波算法参数基类；
    /// 
    /// 说明：
    /// （1）其中成员中一般包括：变量参数、常数参数、外部存储参数指针等；
    /// （2）对于外部存储的参数指针，类构造函数、序列化构造函数、Dispose函数做初始化和释放处理；
    /// （3）注意：对于复合类型的外部存储的成员参数，需要另外继承编写序列化和反序列化函数，具体参考：CDmvtFilterRoi；
    /// （4）注意：对于复合类型的外部存储的成员参数，需要另外继承编写ISerializable的GetObjectData函数；
    /// </summary>
    [Serializable]
    public partial class CDmvtErosion : CDmvtFilterRoi
    {
        #region External Parameter

        /// <summary>
        /// Raw pointer to the native block. It is NonSerialized because its contents travel as the
        /// "Parameters" byte array, and Release nulls it after freeing it.
        /// </summary>
        [NonSerialized]
        unsafe private void* mParam;

        #endregion

        #region // Constructor

        /// <summary>
        /// 类构造函数，继承自处理算法基类构造函数
        /// </summary>
        public CDmvtErosion()
        {
            //根据参数情况，确定是否初始化类成员
            bool success = false;

            // If Initialize throws, success stays false and the finally block runs base disposal
            // before the exception leaves the constructor.
            try
            {
                Initialize();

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
        /// 反序列化构造函数，继承自算法反序列化构造函数
        /// </summary>
        /// <param name="info">串行化上下文信息</param>
        /// <param name="context">串行化操作的数据起源或者目的地信息</param>
        protected CDmvtErosion(SerializationInfo info, StreamingContext context) : base()
        {
            // Same guard as the default constructor: any exception while reading the stream leaves
            // success false and triggers base disposal.
            bool success = false;

            try
            {
                // The returned list is searched with IndexOf for each key before it is read, so a
                // stream that lacks a key keeps the Initialize default instead of making GetValue
                // throw.
                List<string> collection = CloneSerializeInfo(info);

                //参数初始化
                Initialize();

                // List<string> does not implement IDisposable, so this cast yields null and the
                // using statement disposes nothing; it only scopes the locals.
                using (collection as IDisposable)
                {
                    // ref_bytes here, and tmp_v below, only supply the byte[] and int types that
                    // GetValue needs.
                    byte[] ref_bytes = new byte[0];
                    int param_len = 0;
                    byte[] param_data = null;

                    if (null != ref_bytes)
                    {
                        if (null != collection)
                        {
                            if (-1 < collection.IndexOf("ParameterLen"))
                            {
                                int tmp_v = 0;
                                param_len = (int)info.GetValue("ParameterLen", tmp_v.GetType());
                                // Parameters is read only when the stored length is positive and
                                // the key exists. With ParameterLen 0, param_data stays null,
                                // ParamDeSerializing is skipped and the defaults remain.
                                if (0 < param_len && -1 < collection.IndexOf("Parameters"))
                                {
                                    param_data = info.GetValue("Parameters", ref_bytes.GetType()) as byte[];
                                }
                                if (null != param_data)
                                {
                                    ParamDeSerializing(param_len, param_data);
                                }
                            }
                            // Base data is read whenever the key list exists, even when
                            // ParameterLen was absent.
                            DeSerializeAlgoBaseData(info, context);
                        }
                    }
                } //using

                success = true;
            }
            finally
            {
                if (!success)
                {
                    // Unlike the default constructor, this path calls the overriding Dispose, so
                    // Release frees mParam as well as running base disposal.
                    Dispose(true);
                }
            }
        }

        #endregion

        #region --DLL Interface--

        //扫描方向
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetScanDir(DMVT_EROSION_SCAN_DIR dir)
        {
            // An enum cast converts by underlying integer value, so each DMVT_EROSION_SCAN_DIR
            // member must share its number with the matching en_DMVT_FILTER_SCAN_DIR member. Only
            // a native return of 1 counts as success.
            return 1 == Module1.dmvtErosionParamSetScanDir(mParam, (en_DMVT_FILTER_SCAN_DIR)(dir));
        }

        //模板尺寸设置
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetMaskSize(DMVT_EROSION_MASK_SIZE type)
        {
            // The same numeric mapping applies from DMVT_EROSION_MASK_SIZE to
            // en_DMVT_FILTER_MASK_TYPE.
            return 1 == Module1.dmvtErosionParamSetMaskType(mParam, (en_DMVT_FILTER_MASK_TYPE)(type));
        }

        //参数序列化
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            sbyte* buff;
            IntPtr ptr = IntPtr.Zero;
            // len is both the size of the unmanaged buffer and the number of bytes copied, so
            // output must be at least len long or Marshal.Copy throws.
            int len = GetParamSerializingLen();
            bool result = false;

            ptr = IntPtr.Zero;

            try
            {
                if (null != output && 0 < len)
                {
                    ptr = Marshal.AllocHGlobal(len);
                    if (IntPtr.Zero != ptr)
                    {
                        buff = (sbyte*)ptr.ToPointer();
                        // Only when the native writer returns 1 are the len bytes copied into
                        // output. Otherwise output is left untouched and false is returned.
                        if (null != buff && 1 == Module1.dmvtErosionParamSerializing(mParam, buff))
                        {
                            result = true;
                            IntPtr tp = new IntPtr(buff);
                            Marshal.Copy(tp, output, 0, len);
                        }
                    }
                }
            }
            finally
            {
                // Freeing in finally releases the buffer even if Marshal.Copy throws.
                if (IntPtr.Zero != ptr)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
                
            return result;
        }

        #endregion

        #region --Serializable Method--

        /// <summary>
        /// 实现ISerializable接口的串行化函数
        /// </summary>
        /// <param name="info">存放序列化数据的目标介质</param>
        /// <param name="context">串行化操作的数据来源或目的地</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (null != info)
            {
                // For a length of 12, ParameterLen is 12 and Parameters holds 12 bytes. For a
                // length of 0, only ParameterLen 0 is written.
                int param_len = GetParamSerializingLen();
                byte[] data = null;
                if (0 < param_len)
                {
                    info.AddValue("ParameterLen", param_len);
                    data = new byte[param_len];
                    if (null != data)
                    {
                        // A block that cannot be serialized fails the write rather than storing zeros.
                        if (!ParamSerializing(data))
                            throw new SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameters", data, data.GetType());
                    }
                }
                else
                {
                    info.AddValue("ParameterLen", 0);
                }
                SerializeAlgoBaseData(info, context);
            }
        }

        #endregion

        #region --Properties--

        /// <summary>
        /// 扫描方向
        /// </summary>
        public DMVT_EROSION_SCAN_DIR ScanDir
        {
            get
            {
                return (DMVT_EROSION_SCAN_DIR)GetScanDir();
            }
            set
            {
                //设置，并修改
                if (SetScanDir(value))
                {
                    // A value the native setter rejects leaves the block unchanged and raises
                    // nothing.
                    OnPropertyChanged("ScanDir");
                }
            }
        }

        /// <summary>
        /// 模板尺寸
        /// </summary>
        public DMVT_EROSION_MASK_SIZE MaskSize
        {
            get
            {
                return (DMVT_EROSION_MASK_SIZE)GetMaskSize();
            }
            set
            {
                //设置，并修改
                if (SetMaskSize(value))
                {
                    OnPropertyChanged("MaskSize");
                }
            }
        }

        #endregion

        #region --Processing Unit--

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="img">输入图像</param>
        /// <returns>成功标志</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool Execute(CDmvtImage img)
        {
            // The result is the flag FilterProcess reports for img, the current locate source and
            // this block.
            return FilterProcess(img, GetLocateSource(), mParam);
        }

        #endregion

        #region--Release--

        unsafe private void Release()
        {
            // Copying the pointer to a local, freeing it, then nulling the field makes a repeated
            // Release free nothing.
            void* param = mParam;
            if (null != param)
            {
                Module1.dmvtErosionParamFree(param);
            }
            mParam = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Release sits in try so that base.Dispose(true) runs even if the native free
                // throws.
                try
                {
                    Release();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // When not disposing, mParam is not freed on this path; only the base class is
                // called.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
