/*
 * Keeps the native parameter block of a Gaussian filter in mParam and exposes its one setting,
 * MaskSize. The setter writes through a native call and notifies only when that call returns 1,
 * while the getter casts GetMaskSize. For persistence, GetObjectData turns the block into a byte
 * array of GetParamSerializingLen bytes and stores it under "ParameterLen" and "Parameters" before
 * the base data. The deserialization constructor reverses this through ParamDeSerializing. Execute
 * runs FilterProcess with the block, and Dispose frees it through the native free function.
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
    /// 高斯滤波算法参数类，继承自滤波算法参数基类；
    /// 
    /// 说明：
    /// （1）其中成员中一般包括：变量参数、常数参数、外部存储参数指针等；
    /// （2）对于外部存储的参数指针，类构造函数、序列化构造函数、Dispose函数做初始化和释放处理；
    /// （3）注意：对于复合类型的外部存储的成员参数，需要另外继承编写序列化和反序列化函数，具体参考：CDmvtFilterRoi；
    /// （4）注意：对于复合类型的外部存储的成员参数，需要另外继承编写ISerializable的GetObjectData函数；
    /// </summary>
    [Serializable]
    public partial class CDmvtGaussian : CDmvtFilterRoi
    {
        #region External Parameter

        /// <summary>
        /// 参数
        /// </summary>
        [NonSerialized]
        unsafe private void* mParam;

        #endregion

        #region --DLL Interface--

        //模板尺寸设置
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetMaskSize(DMVT_GAUSSIAN_MASK_SIZE type)
        {
            // The mask enum is cast by its integer value into en_DMVT_FILTER_MASK_TYPE, so both
            // enums must number their sizes alike. Only a return of 1 counts as accepted.
            return 1 == Module1.dmvtGaussianParamSetMaskType(mParam, (en_DMVT_FILTER_MASK_TYPE)(type));
        }

        //参数序列化
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            sbyte* buff;
            IntPtr ptr = IntPtr.Zero;
            // The buffer size and copy length both come from GetParamSerializingLen, so the
            // caller's array must be at least this long.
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
                        // Output receives bytes only when the native writer reports 1. On any
                        // other result, or with a null output or a non-positive length, the method
                        // returns false and output is untouched.
                        if (null != buff && 1 == Module1.dmvtGaussianParamSerializing(mParam, buff))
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
                // The temporary unmanaged buffer is always freed here, including when the copy
                // throws.
                if (IntPtr.Zero != ptr)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
            
            return result;
        }

        #endregion

        #region --Constructor/Destructor/Dispose--

        /// <summary>
        /// 类构造函数，继承自处理算法基类构造函数
        /// </summary>
        public CDmvtGaussian()
        {
            //根据参数情况，确定是否初始化类成员
            bool success = false;

            try
            {
                // A throw from Initialize leaves success false, so the finally block runs base
                // disposal before the exception propagates.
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
        protected CDmvtGaussian(SerializationInfo info, StreamingContext context)
            : base()
        {
            bool success = false;

            try
            {
                // Each key is looked up in this name list before GetValue, so missing keys keep
                // their defaults instead of throwing.
                List<string> collection = CloneSerializeInfo(info);

                //参数初始化
                Initialize();

                // The cast yields null for a List<string>, so the using statement only scopes the
                // locals.
                using (collection as IDisposable)
                {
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
                                // A zero or missing length skips the byte array, and
                                // ParamDeSerializing then never runs.
                                if (0 < param_len && -1 < collection.IndexOf("Parameters"))
                                {
                                    param_data = info.GetValue("Parameters", ref_bytes.GetType()) as byte[];
                                }
                                if (null != param_data)
                                {
                                    ParamDeSerializing(param_len, param_data);
                                }
                            }
                            // Base data is restored whenever the name list exists, whether or not
                            // parameter bytes were present.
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
                    // This path calls the overriding Dispose, which releases mParam before base
                    // disposal.
                    Dispose(true);
                }
            }
        }

        #endregion

        #region --Properties--

        /// <summary>
        /// 模板尺寸
        /// </summary>
        public DMVT_GAUSSIAN_MASK_SIZE MaskSize
        {
            get
            {
                return (DMVT_GAUSSIAN_MASK_SIZE)GetMaskSize();
            }
            set
            {
                //设置，并修改
                if (SetMaskSize(value))
                {
                    // The notification is raised only for a mask size the native setter accepted.
                    OnPropertyChanged("MaskSize");
                }
            }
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
                int param_len = GetParamSerializingLen();
                byte[] data = null;
                if (0 < param_len)
                {
                    // The length is written first so that the reader can skip Parameters when it
                    // is 0. A length of 0 writes only ParameterLen 0.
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

        #region --Processing Unit--

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="img">输入图像</param>
        /// <returns>成功标志</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool Execute(CDmvtImage img)
        {
            // The return value is FilterProcess's success flag for this image, locate source and
            // parameter block.
            return FilterProcess(img, GetLocateSource(), mParam);
        }

        #endregion

        #region--Release--

        unsafe private void Release()
        {
            void* param = mParam;
            if (null != param)
            {
                // The free runs only for a non-null pointer, and the field is nulled afterwards so
                // a repeated call does nothing.
                Module1.dmvtGaussianParamFree(param);
            }
            mParam = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // base.Dispose(true) sits in finally, so it runs even if freeing the block
                    // throws.
                    Release();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer-style path leaves mParam alone and only calls the base.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
