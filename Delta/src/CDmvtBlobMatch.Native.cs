using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtBlobMatch
    {
        /// <summary>
        /// Deserialization constructor: the param block from ParameterSize/Parameter, the trained
        /// model from ModelSize/ShapeModel (which makes the model valid), then the base data. A size
        /// of 0 or a missing key leaves the default.
        /// </summary>
        protected CDmvtBlobMatch(SerializationInfo info, StreamingContext context)
        {
            bool Initialized = false;

            try
            {
                List<string> Names = CloneSerializeInfo(info);
                Initialize();
                if (Names != null)
                {
                    int Size = Names.IndexOf("ParameterSize") > -1 ? info.GetInt32("ParameterSize") : 0;
                    if (Size > 0 && Names.IndexOf("Parameter") > -1)
                        ParamDeSerializing(Size, info.GetValue("Parameter", typeof(byte[])) as byte[]);

                    Size = Names.IndexOf("ModelSize") > -1 ? info.GetInt32("ModelSize") : 0;
                    if (Size > 0 && Names.IndexOf("ShapeModel") > -1)
                        ModelDeSerializing(Size, info.GetValue("ShapeModel", typeof(byte[])) as byte[]);

                    DeSerializeAlgoBaseData(info, context);
                    DeSerializeModelBaseData(info, context);
                }
                Initialized = true;
            }
            finally
            {
                if (!Initialized)
                    Dispose(true);
            }
        }

        /// <summary>
        /// Creates the native param block and output and the transform; throws when a handle cannot
        /// be made.
        /// </summary>
        private unsafe void Initialize()
        {
            mParam = Module1.dmvtBlobMatchParamCreate();
            mOutput = Module1.dmvtBlobMatchOutputCreate();
            mTrans = new CDmvtRigidTrans();
            if (mParam == null || mOutput == null)
                throw new OutOfMemoryException();
        }

        private unsafe int GetParamSerializingLen()
        {
            return Module1.dmvtBlobMatchParamGetSerializingLen(mParam);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamDeSerializing(int Size, byte[] Data)
        {
            return NativeParamBytes.DeSerializing(Size, Data, (n, buf) => Module1.dmvtBlobMatchParamDeSerializing(mParam, n, buf));
        }

        private unsafe int GetModelSerializingLen()
        {
            return Module1.dmvtBlobMatchModelGetSerializingLen(mModel);
        }

        /// <summary>
        /// Writes the trained model into output, which must hold GetModelSerializingLen bytes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ModelSerializing(byte[] output)
        {
            int Size = GetModelSerializingLen();
            if (output == null || Size <= 0 || output.Length < Size)
                return false;
            fixed (byte* Buff = output)
                return Module1.dmvtBlobMatchModelSerializing(mModel, (sbyte*)Buff) == 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ModelDeSerializing(int Size, byte[] Data)
        {
            if (Data == null || Size <= 0 || Data.Length < Size)
                return false;
            fixed (byte* Buff = Data)
                mModel = Module1.dmvtBlobMatchModelDeSerializing(Size, (sbyte*)Buff);
            ModelIsValid = mModel != null;
            return ModelIsValid;
        }

        /// <summary>
        /// Trains on img, the crop of the model regions' box (already set by SetBBox), where mask is
        /// not 0. The model is valid when training found a blob.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool Train(CDmvtImage img, CDmvtImage mask)
        {
            if (img == null || mask == null)
                return false;
            mModel = Module1.dmvtBlobMatchTrain(img.GetHandle(), mask.GetHandle(), mBbox);
            ModelIsValid = mModel != null;
            return ModelIsValid;
        }

        /// <summary>
        /// Matches the model on the blobs of gray inside the box where mask is not 0; the mask is
        /// already placed by trans.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool Execute(CDmvtImage gray, CDmvtImage mask, CDmvtRigidTrans trans)
        {
            return Module1.dmvtRunBlobMatch(gray.GetHandle(), mask.GetHandle(), mBbox, mParam, mModel, mOutput) == 1;
        }

        /// <summary>
        /// The native box is made on first use.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetBBox(short x, short y, short w, short h)
        {
            if (mBbox == null)
                mBbox = Module1.dmvtBBoxCreate();
            return Module1.dmvtBBoxSet(mBbox, x, y, w, h) == 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool GetAreaThresh(ref UInt32 Lower, ref UInt32 Upper)
        {
            fixed (UInt32* L = &Lower, U = &Upper)
                return Module1.dmvtBlobMatchParamGetAreaThresh(mParam, L, U) == 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool GetPerimeterRange(ref UInt32 Lower, ref UInt32 Upper)
        {
            fixed (UInt32* L = &Lower, U = &Upper)
                return Module1.dmvtBlobMatchParamGetPerimeterRange(mParam, L, U) == 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool GetRoundnessRange(ref double Lower, ref double Upper)
        {
            fixed (double* L = &Lower, U = &Upper)
                return Module1.dmvtBlobMatchParamGetRoundnessRange(mParam, L, U) == 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool GetMajorAxisLenRange(ref double Lower, ref double Upper)
        {
            fixed (double* L = &Lower, U = &Upper)
                return Module1.dmvtBlobMatchParamGetMajorAxisLengthRange(mParam, L, U) == 1;
        }

        private unsafe int GetElemSize()
        {
            return Module1.dmvtBlobMatchOutputGetSize(mOutput);
        }

        /// <summary>
        /// Result idx of the last run; an out-of-range idx gives a default result.
        /// </summary>
        public unsafe CDmvtBlobMatchOutput GetElem(int idx)
        {
            float* v = stackalloc float[23];
            CDmvtBlobMatchOutput Elem = new CDmvtBlobMatchOutput();
            if (Module1.dmvtBlobMatchOutputGetElem(mOutput, idx, v) == 1)
            {
                Elem = new CDmvtBlobMatchOutput(v[0], v[1], v[2], (int)v[3], (int)v[4], v[5], v[6], v[7] != 0, v[8], v[9], v[10], v[11], v[12], v[13]);
                Elem.RectX = (uint)v[14];
                Elem.RectY = (uint)v[15];
                Elem.RectW = (uint)v[16];
                Elem.RectH = (uint)v[17];
                Elem.Area = (int)v[18];
                Elem.Perimeter = (int)v[19];
                Elem.Roundness = v[20];
                Elem.MajorAxisLength = v[21];
                Elem.MajorAxisAngle = v[22];
            }
            return Elem;
        }

        /// <summary>
        /// Returns null, not an empty list, when there are no results.
        /// </summary>
        public List<CDmvtBlobMatchOutput> GetElem()
        {
            int Size = GetElemSize();
            if (Size <= 0)
                return null;
            List<CDmvtBlobMatchOutput> List = new List<CDmvtBlobMatchOutput>();
            for (int i = 0; i < Size; i++)
                List.Add(GetElem(i));
            return List;
        }

        /// <summary>
        /// The contour defects of result idx; null when it has none.
        /// </summary>
        public unsafe List<CDmvtBlobMatchDefect> GetDefect(int idx)
        {
            float* v = stackalloc float[3];
            List<CDmvtBlobMatchDefect> List = null;
            for (int j = 0; Module1.dmvtBlobMatchOutputGetDefect(mOutput, idx, j, v) == 1; j++)
            {
                if (List == null)
                    List = new List<CDmvtBlobMatchDefect>();
                List.Add(new CDmvtBlobMatchDefect(v[0], v[1], v[2]));
            }
            return List;
        }
    }
}
