using System;
using System.Runtime.InteropServices;

namespace Delta
{
    public partial class CDmvtGrayCutting
    {
        /// <summary>
        /// Creates the native param block; throws when it cannot, so that the constructors release
        /// what the base holds.
        /// </summary>
        private unsafe void Initialize()
        {
            mParam = Module1.dmvtGrayCutParamCreate();
            if (null == mParam)
            {
                throw new OutOfMemoryException();
            }
        }

        private unsafe DMVT_THRESHOLD_TYPE GetThresholdType()
        {
            return (DMVT_THRESHOLD_TYPE)Module1.dmvtGrayCutParamGetThresholdType(mParam);
        }

        private unsafe DMVT_FILTER_FIND_OBJECT_TYPE GetFindObjectType()
        {
            return (DMVT_FILTER_FIND_OBJECT_TYPE)Module1.dmvtGrayCutParamGetFindObjectType(mParam);
        }

        /// <summary>
        /// Leaves lower and upper as they are when the native getter fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool GetThreshold(ref byte lower, ref byte upper)
        {
            return 1 == Module1.dmvtGrayCutParamGetGrayThreshold(mParam, ref lower, ref upper);
        }

        private unsafe int GetParamSerializingLen()
        {
            return Module1.dmvtGrayCutParamGetSerializingLen(mParam);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamDeSerializing(int len, byte[] input)
        {
            return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtGrayCutParamDeSerializing(mParam, n, buf));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage img)
        {
            return FilterProcess(img, GetLocateSource(), mParam);
        }
    }
}
