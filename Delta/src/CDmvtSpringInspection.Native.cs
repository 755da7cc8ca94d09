/*
 * Wraps a native spring-inspection parameter block and its output. Both constructors create the
 * parameter block and, if anything throws, release what was made; the serialization constructor
 * also loads saved parameters. Execute creates the output on its first run and fills it.
 * GetHeightElem, GetThicknessElem and GetWidthElem then read the results through GetElem, using
 * result kinds 0, 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtSpringInspection
    {
        public CDmvtSpringInspection()
        {
            // The flag is set only after Initialize returns, so when Initialize throws, the
            // finally block releases the partly created handles.
            bool initialized = false;
            try
            {
                Initialize();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    ExplicitDispose();
            }
        }

        /// <summary>
        /// Reads the parameter block that GetObjectData writes.
        /// </summary>
        protected unsafe CDmvtSpringInspection(SerializationInfo info, StreamingContext context)
        {
            bool initialized = false;
            try
            {
                Initialize();
                // SerializationInfo.GetInt32 and GetValue throw on a missing key, so the names are
                // collected first. Without both keys, the default parameters stay.
                List<string> names = new List<string>();
                foreach (SerializationEntry entry in info)
                    names.Add(entry.Name);
                // The result of ParamDeSerializing is not checked, so a block that fails to load
                // still leaves a constructed object with default parameters.
                if (names.IndexOf("ParameterLen") > -1 && names.IndexOf("Parameters") > -1)
                    ParamDeSerializing(info.GetInt32("ParameterLen"), info.GetValue("Parameters", typeof(byte[])) as byte[]);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    ExplicitDispose();
            }
        }

        /// <summary>
        /// Creates the native param block; throws when it cannot.
        /// </summary>
        private unsafe void Initialize()
        {
            mParam = Module1.dmvtSpringInspectionParamCreate();
            if (mParam == null)
                throw new OutOfMemoryException();
        }

        private unsafe int GetParamSerializingLen()
        {
            return Module1.dmvtSpringInspectionParamGetSerializingLen(mParam);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ParamDeSerializing(int len, byte[] input)
        {
            return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtSpringInspectionParamDeSerializing(mParam, n, buf));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool GetFirstPeakParam(out CDMVT_SPRING_IGNORE_POS dir, out ushort count)
        {
            en_DMVT_SPRING_PEAK_IGNORE_DIR pos;
            // The cast keeps the numeric value, so Start (0) and End (1) must match the native
            // direction numbers.
            bool ok = Module1.dmvtSpringInspectionParamGetFirstPeak(mParam, out pos, out count) == 1;
            dir = (CDMVT_SPRING_IGNORE_POS)pos;
            return ok;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool GetSecondPeakParam(out CDMVT_SPRING_IGNORE_POS dir, out ushort count)
        {
            en_DMVT_SPRING_PEAK_IGNORE_DIR pos;
            bool ok = Module1.dmvtSpringInspectionParamGetSecondPeak(mParam, out pos, out count) == 1;
            dir = (CDMVT_SPRING_IGNORE_POS)pos;
            return ok;
        }

        /// <summary>
        /// Measures the spring on img: the dark part on a bright ground, its outline taken along
        /// PeakDir.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage img)
        {
            if (img == null || mParam == null)
                return false;
            // The output is created once, on the first successful call, and later runs reuse and
            // overwrite it.
            if (mOutput == null)
                mOutput = Module1.dmvtSpringInspectionOutputCreate();
            return Module1.dmvtRunSpringInspection(img.GetHandle(), mParam, mOutput) == 1;
        }

        private unsafe List<T> GetElem<T>(int kind, Func<float[], T> make)
        {
            int count = Module1.dmvtSpringInspectionOutputGetNum(mOutput, kind);
            // An empty or failed result gives null rather than an empty list, so callers must
            // check for null.
            if (count <= 0)
                return null;
            List<T> list = new List<T>();
            // One ten-slot buffer is pinned once and refilled for every element. Each make call
            // must copy what it needs before the next fill.
            float[] values = new float[10];
            fixed (float* p = values)
            {
                for (int i = 0; i < count; i++)
                {
                    Module1.dmvtSpringInspectionOutputGetElem(mOutput, kind, i, p);
                    list.Add(make(values));
                }
            }
            return list;
        }

        /// <summary>
        /// Each first peak's height over the line through the second peaks either side of it;
        /// null when there is none.
        /// </summary>
        public List<CDmvtSpringHeightInfo> GetHeightElem()
        {
            // Kind 0 uses all ten slots. The tenth value arrives as a float and is truncated to
            // int, so 3.0 becomes 3.
            return GetElem(0, v => new CDmvtSpringHeightInfo(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], (int)v[9]));
        }

        /// <summary>
        /// The distance between each two neighbouring second peaks; null when there is none.
        /// </summary>
        public List<CDmvtSpringThicknessInfo> GetThicknessElem()
        {
            // Kinds 1 and 2 read only the first five slots of the buffer.
            return GetElem(1, v => new CDmvtSpringThicknessInfo(v[0], v[1], v[2], v[3], v[4]));
        }

        /// <summary>
        /// The distance between each two neighbouring first peaks; null when there is none.
        /// </summary>
        public List<CDmvtSpringWidthInfo> GetWidthElem()
        {
            return GetElem(2, v => new CDmvtSpringWidthInfo(v[0], v[1], v[2], v[3], v[4]));
        }
    }
}
