/*
 * Defines the gray-level assign filter's result record and its parameter class. The result record
 * holds a region's area, bounding box and mass center, and hands back the box as a Rectangle only
 * when the box is valid. The parameter class keeps every setting in managed fields, with a pair of
 * bounds for area and another for gray value whose setters keep lower no greater than upper.
 * Serialization writes each setting under its own key, and the deserialization constructor reads
 * them back through the same setters. The only native resource is mOutput, which Dispose frees
 * through the native output-free function.
 */
using System;
using System.Drawing;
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
    /// 灰度赋值算法的处理结果类
    /// </summary>
    [Serializable]
    public class CDmvtGrayLevelAssignOutput
    {
        //面积
        private int mArea;
        //矩形框X坐标
        private int mRectX;
        //矩形框Y坐标
        private int mRectY;
        //矩形框宽度
        private int mRectW;
        //矩形框高度
        private int mRectH;
        //质心范围X坐标
        private float mMassCenX;
        //质心范围Y坐标
        private float mMassCenY;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtGrayLevelAssignOutput(float x, float y, int bx, int by, int bw, int bh, int area)
        {
            // Argument order differs from field order: the two floats are the mass center, the
            // next four ints are the box, and the last int is the area. No values are checked.
            mArea = area;
            mRectX = bx;
            mRectY = by;
            mRectW = bw;
            mRectH = bh;
            mMassCenX = x;
            mMassCenY = y;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CDmvtGrayLevelAssignOutput()
        {
            mArea = 0;
            mRectX = 0;
            mRectY = 0;
            mRectW = 0;
            mRectH = 0;
            mMassCenX = 0.0f;
            mMassCenY = 0.0f;
        }

        public int Area 
        { 
            get 
            { 
                return mArea; 
            }
            internal set
            {
                // The internal setters here store any value, including negative ones.
                mArea = value;
            }
        }

        public float MassCenX 
        { 
            get
            {
                return mMassCenX;
            }
            internal set
            {
                mMassCenX = value;
            }
        }

        public float MassCenY 
        { 
            get
            {
                return mMassCenY;
            }
            internal set
            {
                mMassCenY = value;
            }
        }

        public Rectangle BoundaryBox 
        { 
            get
            {
                // The box starts all zero and is filled only when it is valid.
                Rectangle rect = new Rectangle();
                rect.X = 0;
                rect.Y = 0;
                rect.Width = 0;
                rect.Height = 0;

                // X and Y must be at least 0, and width and height must be above 0. For example, a
                // stored box (5, 7, 0, 3) comes back as (0, 0, 0, 0), while (5, 7, 4, 3) comes
                // back unchanged.
                if(0 <= mRectX && 0 <= mRectY && 0 < mRectW && 0 < mRectH)
                {
                    rect.X = mRectX;
                    rect.Y = mRectY;
                    rect.Width = mRectW;
                    rect.Height = mRectH;
                }
                return rect;
            }
        }
    }

    /// <summary>
    /// 灰度赋值算法参数类，继承自ROI滤波算法参数类；
    /// 
    /// 说明：
    /// （1）其中成员中一般包括：变量参数、常数参数、外部存储参数指针等；
    /// （2）对于外部存储的参数指针，类构造函数、序列化构造函数、Dispose函数做初始化和释放处理；
    /// （3）注意：对于复合类型的外部存储的成员参数，需要另外继承编写序列化和反序列化函数，具体参考：CDmvtFilterRoi；
    /// （4）注意：对于复合类型的外部存储的成员参数，需要另外继承编写ISerializable的GetObjectData函数；
    /// </summary>
    [Serializable]
    public partial class CDmvtGrayLevelAssign : CDmvtFilterRoi
    {
        #region Variable Parameter

        /// <summary>
        /// 是否替换
        /// </summary>
        private bool mReplace;

        /// <summary>
        /// 是否检测连通域面积
        /// </summary>
        private bool mCheckArea;
        
        /// <summary>
        /// 连通域面积下界阈值
        /// </summary>
        private uint mAreaLower;

        /// <summary>
        /// 连通域面积上界阈值
        /// </summary>
        private uint mAreaUpper;
        /// <summary>
        /// 灰度值阈值下界
        /// </summary>
        private byte mGrayLower;
       
        /// <summary>
        /// 灰度值阈值上界
        /// </summary>
        private byte mGrayUpper;

        /// <summary>
        /// 替换的灰度值
        /// </summary>
        private byte mNewGrayValue;

        #endregion

        #region--External Resource

        /// <summary>
        /// 算法自有的输出内存指针
        /// </summary>
        [NonSerialized]
        unsafe private void* mOutput;

        #endregion

        #region --Internal Method--

        //变量参数初始化
        unsafe private void Initialize()
        {
            // Defaults: replacement and the area check off, area bounds 0 to 999999, gray bounds 0
            // to 255, and a new gray value of 128. Deserialization starts from these values.
            mOutput = null;
            mReplace = false;
            mCheckArea = false;
            mAreaLower = 0;
            mAreaUpper = 999999;
            mGrayLower = 0;
            mGrayUpper = 255;
            mNewGrayValue = 128;
        }

        #endregion

        #region --Constructor/Destructor/Dispose--

        /// <summary>
        /// 类构造函数，继承自ROI算法的构造函数
        /// </summary>
        public CDmvtGrayLevelAssign()
        {
            //根据参数情况，确定是否初始化类成员
            bool success = false;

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
        protected CDmvtGrayLevelAssign(SerializationInfo info, StreamingContext context) : base()
        {
            bool success = false;

            try
            {
                // Each stored key is first looked up in this name list, so an absent key keeps the
                // Initialize default.
                List<string> collection = CloneSerializeInfo(info);

                //参数初始化
                Initialize();

                // A List<string> is not IDisposable, so the cast yields null and this using
                // statement disposes nothing.
                using (collection as IDisposable)
                {
                    if (null != collection)
                    {
                        if (-1 < collection.IndexOf("Replace"))
                        {
                            // Values are assigned through the properties, so each restored setting
                            // also raises OnPropertyChanged.
                            Replace = (bool)info.GetValue("Replace", mReplace.GetType());
                        }

                        if (-1 < collection.IndexOf("CheckArea"))
                        {
                            CheckArea = (bool)(info.GetValue("CheckArea", mCheckArea.GetType()));
                        }
                        // The upper bound is set before the lower bound because the setters reject
                        // crossing values. With stored bounds 1000000 and 2000000, setting the
                        // lower bound first would fail against the default upper of 999999. Upper
                        // first is always accepted, since the default lower is 0.
                        if (-1 < collection.IndexOf("AreaUpper"))
                        {
                            AreaUpper = (uint)(info.GetValue("AreaUpper", mAreaUpper.GetType()));
                        }
                        if (-1 < collection.IndexOf("AreaLower"))
                        {
                            AreaLower = (uint)(info.GetValue("AreaLower", mAreaLower.GetType()));
                        }

                        // The same order protects the gray bounds: any upper is accepted against
                        // the default lower of 0, and then the lower is checked against the
                        // restored upper.
                        if (-1 < collection.IndexOf("GrayUpper"))
                        {
                            GrayUpper = (byte)(info.GetValue("GrayUpper", mGrayUpper.GetType()));
                        }
                        if (-1 < collection.IndexOf("GrayLower"))
                        {
                            GrayLower = (byte)(info.GetValue("GrayLower", mGrayLower.GetType()));
                        }
                        if (-1 < collection.IndexOf("NewGrayValue"))
                        {
                            NewGrayValue = (byte)(info.GetValue("NewGrayValue", mNewGrayValue.GetType()));
                        }

                        // Base data is read only when the name list exists.
                        DeSerializeAlgoBaseData(info, context);
                    }
                } //using

                success = true;
            }
            finally
            {
                if (!success)
                {
                    // The overriding Dispose runs here, so mOutput is released along with the
                    // base.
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
                // Each setting is written under the key that the deserialization constructor looks
                // up, and the base data is written last.
                info.AddValue("Replace", Replace);
                info.AddValue("CheckArea", CheckArea);
                info.AddValue("AreaUpper", AreaUpper);
                info.AddValue("AreaLower", AreaLower);
                info.AddValue("GrayUpper", GrayUpper);
                info.AddValue("GrayLower", GrayLower);
                info.AddValue("NewGrayValue", NewGrayValue);
                SerializeAlgoBaseData(info, context);
            }
        }

        #endregion

        #region --Properties--

        /// <summary>
        /// 是否替换
        /// </summary>
        public bool Replace
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mReplace;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Replace, CheckArea and NewGrayValue have no range rule and raise a notification
                // on every assignment, even when the value is unchanged.
                mReplace = value;
                OnPropertyChanged("Replace");
            }
        }

        /// <summary>
        /// 是否检测连通域面积
        /// </summary>
        public bool CheckArea
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mCheckArea;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mCheckArea = value;
                OnPropertyChanged("CheckArea");
            }
        }

        /// <summary>
        /// 连通域面积下界阈值
        /// </summary>
        public uint AreaLower
        {
            get
            {
                return mAreaLower;
            }
            set
            {
                // A lower bound above the current upper bound is ignored without a notification.
                // For example, with bounds 0 to 999999, setting 1000000 leaves 0. Equal bounds are
                // allowed.
                if(value <= mAreaUpper)
                {
                    mAreaLower = value;
                    OnPropertyChanged("AreaLower");
                }
            }
        }

        /// <summary>
        /// 连通域面积上界阈值
        /// </summary>
        public uint AreaUpper
        {
            get
            {
                return mAreaUpper;
            }
            set
            {
                // An upper bound below the current lower bound is ignored, so raising both bounds
                // must start with the upper one.
                if(value >= mAreaLower)
                {
                    mAreaUpper = value;
                    OnPropertyChanged("AreaUpper");
                }
            }
        }

        /// <summary>
        /// 灰度值阈值下界
        /// </summary>
        public byte GrayLower
        {
            get
            {
                return mGrayLower;
            }
            set
            {
                // For example, with gray bounds 0 to 100, setting GrayLower to 150 is ignored,
                // while setting it to 100 is accepted.
                if(value <= mGrayUpper)
                {
                    mGrayLower = value;
                    OnPropertyChanged("GrayLower");
                }
            }
        }

        /// <summary>
        /// 灰度值阈值上界
        /// </summary>
        public byte GrayUpper
        {
            get
            {
                return mGrayUpper;
            }
            set
            {
                // Lowering GrayUpper below GrayLower is ignored, so lowering both bounds must
                // start with the lower one.
                if(value >= mGrayLower)
                {
                    mGrayUpper = value;
                    OnPropertyChanged("GrayUpper");
                }
            }
        }

        /// <summary>
        /// 替换的灰度值
        /// </summary>
        public byte NewGrayValue
        {
            get { return mNewGrayValue; }
            set { mNewGrayValue = value; OnPropertyChanged("NewGrayValue"); }
        }
        #endregion

        #region--Release--

        unsafe private void Release()
        {
            // The pointer is freed only when it is set, and the field is nulled afterwards so a
            // repeated Release frees nothing.
            void* output = mOutput;
            if (null != output)
            {
                Module1.dmvtGrayLevelAssignFreeOutput(output);
            }
            mOutput = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // base.Dispose(true) sits in finally, so it runs even if the native free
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
                // When not disposing, mOutput is not freed on this path; only the base class is
                // called.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
