/*
 * The native calls of CDmvtBlob. Each method forwards to a Module1 call on a handle made in
 * Initialize (mParam, mOutput) or in SetBBox (mBbox). The threshold and range getters write into
 * their ref arguments and return true only when the native call returns 1. Execute passes the box
 * from the last SetBBox together with mParam and mOutput. Afterwards GetElemSize, GetOutputElem
 * and the feature methods read the run's results from mOutput.
 */
using System;
using System.Runtime.InteropServices;

namespace Delta
{
    public partial class CDmvtBlob
    {
        /// <summary>
        /// Creates the native param block, output and transform; throws when a handle cannot be made,
        /// so that the constructors release what was made.
        /// </summary>
        unsafe private void Initialize()
        {
            mParam = Module1.dmvtBlobParamCreate();
            mOutput = Module1.dmvtBlobOutputCreate();
            mTrans = new CDmvtRigidTrans();
            // The check comes after both creates and after mTrans is made, so a throw can arrive
            // with one handle already made.
            if (mParam == null || mOutput == null)
                throw new OutOfMemoryException();
        }
        unsafe private int GetParamSerializingLen()
        {
            return Module1.dmvtBlobParamGetSerializingLen(mParam);
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool ParamDeSerializing(int len, byte[] input)
        {
            // The native call is handed to NativeParamBytes as a delegate of length and buffer,
            // and its result is returned as is.
            return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtBlobParamDeSerializing(mParam, n, buf));
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetGrayThresh(ref byte lower, ref byte upper)
        {
            // fixed pins both ref arguments so that the native call writes the thresholds straight
            // into the caller's variables.
            fixed (byte* l = &lower, u = &upper)
                return Module1.dmvtBlobParamGetGrayThresh(mParam, l, u) == 1;
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetAreaThresh(ref uint lower, ref uint upper)
        {
            fixed (uint* l = &lower, u = &upper)
                return Module1.dmvtBlobParamGetAreaThresh(mParam, l, u) == 1;
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetHoleThresh(ref uint lower, ref uint upper)
        {
            fixed (uint* l = &lower, u = &upper)
                return Module1.dmvtBlobParamGetHoleThreshold(mParam, l, u) == 1;
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetPerimeterRange(ref uint lower, ref uint upper)
        {
            fixed (uint* l = &lower, u = &upper)
                return Module1.dmvtBlobParamGetPerimeterRange(mParam, l, u) == 1;
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetRoundnessRange(ref double lower, ref double upper)
        {
            fixed (double* l = &lower, u = &upper)
                return Module1.dmvtBlobParamGetRoundnessRange(mParam, l, u) == 1;
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetMajorAxisLenRange(ref double lower, ref double upper)
        {
            fixed (double* l = &lower, u = &upper)
                return Module1.dmvtBlobParamGetMajorAxisLengthRange(mParam, l, u) == 1;
        }
        unsafe private int GetObjectType()
        {
            // The object type is taken from the native colour setting of mParam.
            return Module1.dmvtBlobParamGetColor(mParam);
        }
        unsafe private int GetSortCriteria()
        {
            return Module1.dmvtBlobParamGetSortCriteria(mParam);
        }
        /// <summary>
        /// The box the native run works in; the native box is made on first use.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool SetBBox(short x, short y, short w, short h)
        {
            // mBbox is created only on the first call; every later call just sets new values on
            // the same box.
            if (mBbox == null)
                mBbox = Module1.dmvtBBoxCreate();
            return Module1.dmvtBBoxSet(mBbox, x, y, w, h) == 1;
        }
        /// <summary>
        /// Runs the blob search on the pixels of gray inside the box where mask is not 0. The mask is
        /// already placed by trans, so the native run needs no move.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool Execute(CDmvtImage gray, CDmvtImage mask, CDmvtRigidTrans trans)
        {
            // The results of the run are read afterwards from mOutput by GetElemSize,
            // GetOutputElem and the feature-region methods.
            return Module1.dmvtRunBlob(gray.GetHandle(), mask.GetHandle(), mBbox, mParam, mOutput) == 1;
        }
        unsafe private int GetElemSize()
        {
            // Reads the blob count from mOutput.
            return Module1.dmvtBlobOutputGetSize(mOutput);
        }
        /// <summary>
        /// Copies the native record of blob idx, laid out as CDmvtBlobElem, into output.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetOutputElem(int idx, CDmvtBlobOutput output)
        {
            void* record = Module1.dmvtBlobOutputGetElem(mOutput, idx);
            // A null native record or a null output returns false before anything is copied, and
            // output is then left unchanged.
            if (record == null || output == null)
                return false;
            // PtrToStructure copies the record into a managed CDmvtBlobElem, so the setters below
            // read managed fields rather than native memory.
            CDmvtBlobElem elem = (CDmvtBlobElem)Marshal.PtrToStructure(new IntPtr(record), typeof(CDmvtBlobElem));
            output.SetArea((uint)elem.Area);
            output.SetPerimeter((uint)elem.Perimeter);
            output.SetBlobInBoundaryFlag(elem.InBoundary);
            output.SetElemBBox(elem.RectX, elem.RectY, elem.RectW, elem.RectH);
            output.SetElemCenter(elem.X, elem.Y);
            output.SetRoundness(elem.Roundness);
            output.SetMajorAxisLen(elem.MajorAxisLength);
            output.SetMajorAxisAngle(elem.MajorAxisAngle);
            output.SetMinAreaRectInformation(elem.MinAreaRectCx, elem.MinAreaRectCy, elem.MinAreaRectAngle, elem.MinAreaRectLongSide, elem.MinAreaRectSmallSide);
            return true;
        }
        /// <summary>
        /// The box of the binary image of the last run; false when the run kept none.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetFeatureRegion(out int x, out int y, out int width, out int height)
        {
            // The native call writes into locals whose addresses can be taken directly; the out
            // arguments are then assigned in every case, as C# requires, whatever found is.
            int bx = 0, by = 0, bw = 0, bh = 0;
            bool found = Module1.dmvtBlobOutputGetFeatureRegion(mOutput, &bx, &by, &bw, &bh) == 1;
            x = bx;
            y = by;
            width = bw;
            height = bh;
            return found;
        }
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        unsafe private bool GetFeatureImage(int width, int height, byte[] imageBuf)
        {
            // The buffer must hold width * height bytes. For example, a 64 by 32 region needs 2048
            // bytes, and a null or shorter buffer returns false without any native call.
            if (imageBuf == null || imageBuf.Length < width * height)
                return false;
            fixed (byte* buf = imageBuf)
                return Module1.dmvtBlobOutputGetFeatureImage(mOutput, width * height, (sbyte*)buf) == 1;
        }
    }
}
