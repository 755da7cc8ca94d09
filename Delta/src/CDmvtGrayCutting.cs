/*
 * Wraps the native parameter block of a gray-level cutting filter, held in mParam. Properties pass
 * the threshold type, the object type and a pair of gray bounds to native setters, and each raises
 * its change notification only when its native call returns 1. Both gray bounds are stored by one
 * native call, so each bound's setter first reads the pair with GetThreshold and then writes the
 * new bound alongside the kept one. Serialization stores the block as a length plus bytes before
 * the base data, and the deserialization constructor reads it back into the block. Dispose frees
 * the block with the native free function.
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
    /// 灰度切割算法参数类，继承自ROI滤波算法参数类；
    /// 
    /// 说明：
    /// （1）其中成员中一般包括：变量参数、常数参数、外部存储参数指针等；
    /// （2）对于外部存储的参数指针，类构造函数、序列化构造函数、Dispose函数做初始化和释放处理；
    /// （3）注意：对于复合类型的外部存储的成员参数，需要另外继承编写序列化和反序列化函数，具体参考：CDmvtFilterRoi；
    /// （4）注意：对于复合类型的外部存储的成员参数，需要另外继承编写ISerializable的GetObjectData函数；
    /// </summary>
    [Serializable]
    public partial class CDmvtGrayCutting : CDmvtFilterRoi
    {
        #region External Parameter

        /// <summary>
        /// Raw pointer to the native block. It is excluded from default serialization because its
        /// bytes are written explicitly by GetObjectData.
        /// </summary>
        [NonSerialized]
        unsafe private void* mParam;

        #endregion

        #region --DLL Interface--

        //阈值分割方式
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetThresholdType(DMVT_THRESHOLD_TYPE type)
        {
            // The cast keeps the integer value, so DMVT_THRESHOLD_TYPE and en_DMV_THRESHOLD_TYPE
            // must number their members alike.
            return 1 == Module1.dmvtGrayCutParamSetThresholdType(mParam, (en_DMV_THRESHOLD_TYPE)(type));
        }

        //参数序列化
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamSerializing(byte[] output)
        {
            sbyte* buff;
            IntPtr ptr = IntPtr.Zero;
            // This length sizes the unmanaged buffer and the copy, so output must hold at least
            // this many bytes.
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
                        // Bytes reach output only when the native writer returns 1. Otherwise
                        // false is returned and output is untouched.
                        if (null != buff && 1 == Module1.dmvtGrayCutParamSerializing(mParam, buff))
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
                // The buffer is freed whether or not the copy succeeded.
                if (IntPtr.Zero != ptr)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
            
            return result;
        }

        //找目标类型
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetFindObjectType(DMVT_FILTER_FIND_OBJECT_TYPE type)
        {
            return 1 == Module1.dmvtGrayCutParamSetFindObjectType(mParam, (en_DMVT_FILTER_FIND_OBJECT_TYPE)(type));
        }
        
        //灰度值选取
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetThreshold(byte lower, byte upper)
        {
            // Both bounds go in one call. Whether a pair is accepted, for example a lower bound
            // above the upper one, is decided by the native return value, since nothing is checked
            // here.
            return 1 == Module1.dmvtGrayCutParamSetGrayThreshold(mParam, lower, upper);
        }

        #endregion

        #region --Constructor/Destructor/Dispose--

        /// <summary>
        /// 类构造函数，继承自ROI算法的构造函数
        /// </summary>
        public CDmvtGrayCutting()
        {
            //根据参数情况，确定是否初始化类成员
            bool success = false;

            try
            {
                // If Initialize throws, the finally block runs base disposal before the exception
                // leaves.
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
        protected CDmvtGrayCutting(SerializationInfo info, StreamingContext context) : base()
        {
            bool success = false;

            try
            {
                // The key names found here guard every GetValue below, so an absent key keeps its
                // default instead of throwing.
                List<string> collection = CloneSerializeInfo(info);

                //参数初始化
                Initialize();

                // The List<string> cast to IDisposable is null, so this using statement only
                // limits the scope of the locals.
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
                                // The byte array is read only for a positive length. A stored
                                // length of 0 leaves param_data null and skips ParamDeSerializing.
                                if (0 < param_len && -1 < collection.IndexOf("Parameters"))
                                {
                                    param_data = info.GetValue("Parameters", ref_bytes.GetType()) as byte[];
                                }
                                if (null != param_data)
                                {
                                    ParamDeSerializing(param_len, param_data);
                                }
                            }
                            // Base data is restored whenever the name list exists.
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
                    // This calls the overriding Dispose, so the native block is released along
                    // with the base.
                    Dispose(true);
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
                    // Keys written are ParameterLen, then Parameters when the length is positive,
                    // then the base data. For a length of 8, ParameterLen is 8 and Parameters
                    // holds 8 bytes.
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
                    // A non-positive length is stored as 0, so the reader skips Parameters.
                    info.AddValue("ParameterLen", 0);
                }
                SerializeAlgoBaseData(info, context);
            }
        }

        #endregion

        #region --Properties--

        /// <summary>
        /// 阈值分割方式
        /// </summary>
        public DMVT_THRESHOLD_TYPE ThresholdType
        {
            get
            {
                return GetThresholdType();
            }
            set
            {
                //设置，并修改
                if(SetThresholdType(value))
                {
                    // Nothing is raised when the native setter refuses the type.
                    OnPropertyChanged("ThresholdType");
                }
            }
        }

        /// <summary>
        /// 找目标类型
        /// </summary>
        public DMVT_FILTER_FIND_OBJECT_TYPE ObjectType 
        {
            get
            {
                return GetFindObjectType();
            }
            set
            {
                if(SetFindObjectType(value))
                {
                    OnPropertyChanged("ObjectType");
                }
            }
        }

        /// <summary>
        /// 灰度阈值选取 --Lower
        /// </summary>
        public byte GrayLower
        {
            get
            {
                byte lower = 0;
                byte upper = 255;
                // GetThreshold fills both locals, and only the lower bound is returned.
                GetThreshold(ref lower, ref upper);
                return lower;
            }
            set
            {
                byte upper = 255;
                byte storedLower = 0; 
                // Reads the current upper bound so that only the lower bound changes; the stored
                // lower bound read into storedLower is discarded.
                GetThreshold(ref storedLower, ref upper);
                // The upper bound that was read is written back unchanged. For example, with
                // stored bounds (10, 200), setting GrayLower to 50 calls SetThreshold(50, 200).
                if(SetThreshold(value, upper))
                {
                    OnPropertyChanged("GrayLower");
                }
            }
        }

        /// <summary>
        /// 灰度阈值选取 --Upper
        /// </summary>
        public byte GrayUpper
        {
            get
            {
                byte upper = 255;
                byte storedLower = 0;
                // Only the upper bound is kept. The lower bound read into storedLower is discarded.
                GetThreshold(ref storedLower, ref upper);
                return upper;
            }
            set
            {
                byte lower = 0;
                byte storedUpper = 255; 
                // The mirror case: with stored bounds (10, 200), setting GrayUpper to 180 reads 10
                // and calls SetThreshold(10, 180).
                GetThreshold(ref lower, ref storedUpper);

                if(SetThreshold(lower, value))
                {
                    // The notification is raised only when the native call accepts the pair.
                    OnPropertyChanged("GrayUpper");
                }
            }
        }

        #endregion

        #region--Release--

        unsafe private void Release()
        {
            // Freeing through a local and then nulling the field makes a repeated Release do
            // nothing.
            void* param = mParam;
            if (null != param)
            {
                Module1.dmvtGrayCutParamFree(param);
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
                    // Release sits in try so that base.Dispose(true) still runs if the native free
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
                // When not disposing, the native block is not freed on this path.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
