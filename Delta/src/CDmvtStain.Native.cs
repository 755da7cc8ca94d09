using System;
using System.Runtime.InteropServices;

namespace Delta
{
    public partial class CDmvtStain
    {
        /// <summary>
        /// Creates the native param block and output and the transform; throws when a handle cannot
        /// be made, so that the constructors release what was made.
        /// </summary>
        private unsafe void Initialize()
        {
            mParam = Module1.dmvtStainParamCreate();
            mOutput = Module1.dmvtStainOutputCreate();
            mTrans = new CDmvtRigidTrans();
            if (mParam == null || mOutput == null)
            {
                throw new OutOfMemoryException();
            }
        }

        private unsafe int GetSortCriteria()
        {
            return Module1.dmvtStainParamGetSortCriteria(mParam);
        }

        private unsafe int GetScanType()
        {
            return Module1.dmvtStainParamGetScanType(mParam);
        }

        private unsafe byte GetThreshold()
        {
            return Module1.dmvtStainParamGetThreshold(mParam);
        }

        private unsafe bool GetBlockSize(ref int width, ref int length)
        {
            fixed (int* w = &width, h = &length)
            {
                return Module1.dmvtStainParamGetBlockSize(mParam, w, h) == 1;
            }
        }

        private unsafe int GetBlockShift()
        {
            return Module1.dmvtStainParamGetBlockShift(mParam);
        }

        private unsafe int GetTargetCnt()
        {
            return Module1.dmvtStainParamGetTargetCnt(mParam);
        }

        private unsafe int GetMinArea()
        {
            return Module1.dmvtStainParamGetMinArea(mParam);
        }

        private unsafe Int32 GetParamSerializingLen()
        {
            return Module1.dmvtStainParamGetSerializingLen(mParam);
        }

        private unsafe bool ParamDeSerializing(Int32 length, byte[] input)
        {
            return NativeParamBytes.DeSerializing(length, input, (n, buf) => Module1.dmvtStainParamDeSerializing(mParam, n, buf));
        }

        /// <summary>
        /// The native box is made on first use.
        /// </summary>
        private unsafe bool SetBBox(Int16 x, Int16 y, Int16 w, Int16 h)
        {
            if (mBbox == null)
            {
                mBbox = Module1.dmvtBBoxCreate();
            }
            return Module1.dmvtBBoxSet(mBbox, x, y, w, h) == 1;
        }

        /// <summary>
        /// Searches the stains of gray inside the box where mask is not 0; the mask, drawn from the
        /// search regions that roi leads, is already placed by trans.
        /// </summary>
        private unsafe bool Execute(CDmvtImage gray, CDmvtImage mask, CDmvtRoi roi, CDmvtRigidTrans trans)
        {
            return Module1.dmvtRunStain(gray.GetHandle(), mask.GetHandle(), mBbox, mParam, mOutput) == 1;
        }

        private unsafe Int32 GetElemSize()
        {
            return Module1.dmvtStainOutputGetSize(mOutput);
        }

        /// <summary>
        /// Stain idx of the last run; an out-of-range idx gives an element of zeros.
        /// </summary>
        public unsafe CDmvtStainElem GetElem(int idx)
        {
            float x = 0, y = 0;
            int area = 0, total = 0, target = 0;
            Module1.dmvtStainOutputGetElem(mOutput, idx, &x, &y, &area, &total, &target);
            return new CDmvtStainElem(x, y, area, total, target);
        }
    }
}
