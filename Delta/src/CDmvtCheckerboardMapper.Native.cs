namespace Delta
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    public partial class CDmvtCheckerboardMapper
    {
        /// <summary>
        /// Reads back the parameter and the model that GetObjectData wrote.
        /// </summary>
        protected unsafe CDmvtCheckerboardMapper(SerializationInfo info, StreamingContext context) : this()
        {
            NativeBlock.Get(info, "ParameterSize", "Parameter", (len, buf) => Module1.dmvtCheckerboardMapperParamDeSerializing(mParam, len, buf));
            NativeBlock.Get(info, "ModelSize", "ShapeModel", (len, buf) => mModel = Module1.dmvtCheckerboardMapperModelDeSerializing(len, buf));
        }

        /// <summary>
        /// Rules as in CDmvtCamCalibration: at least 7, at least the vertical count, and odd; an
        /// even result keeps the current count.
        /// </summary>
        public int HorIntersectionNum
        {
            get
            {
                return this.GetParam().Hor;
            }
            set
            {
                var param = this.GetParam();
                int temp = Math.Max(Math.Max(value, 7), param.Ver);
                if (temp % 2 != 0)
                {
                    this.SetParam(temp, param.Ver, param.Block, "HorIntersectionNum");
                }
            }
        }

        /// <summary>
        /// At least 7, at most the horizontal count, and odd; an even result keeps the current count.
        /// </summary>
        public int VerIntersectionNum
        {
            get
            {
                return this.GetParam().Ver;
            }
            set
            {
                var param = this.GetParam();
                int temp = Math.Min(Math.Max(value, 7), param.Hor);
                if (temp % 2 != 0)
                {
                    this.SetParam(param.Hor, temp, param.Block, "VerIntersectionNum");
                }
            }
        }

        /// <summary>
        /// The size of one board block: the model's board positions are in these units.
        /// </summary>
        public float BlockSize
        {
            set
            {
                var param = this.GetParam();
                this.SetParam(param.Hor, param.Ver, value, "BlockSize");
            }
        }

        /// <summary>
        /// Finds the checkerboard's inner corners (HorIntersectionNum x VerIntersectionNum) in img
        /// and keeps them, each with its board position, as the model. A failed training leaves no
        /// model.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Train(CDmvtImage img)
        {
            this.ReleaseModel();
            if (img != null)
            {
                mModel = Module1.dmvtCheckerboardMapperTrain(img.GetHandle(), mParam);
            }
            return mModel != null;
        }

        private unsafe void Initialize()
        {
            mParam = Module1.dmvtCheckerboardMapperParamCreate();
            mModel = null;
        }

        private unsafe (int Hor, int Ver, float Block) GetParam()
        {
            Module1.dmvtCheckerboardMapperParamGet(mParam, out int horNum, out int verNum, out float block);
            return (horNum, verNum, block);
        }

        /// <summary>
        /// Raises PropertyChanged for name when the native block takes the values.
        /// </summary>
        private unsafe void SetParam(int horNum, int verNum, float block, string name)
        {
            if (Module1.dmvtCheckerboardMapperParamSet(mParam, horNum, verNum, block) == 1)
            {
                this.OnPropertyChanged(name);
            }
        }

        private unsafe int GetParamSerializingLen()
        {
            return Module1.dmvtCheckerboardMapperParamGetSerializingLen(mParam);
        }

        private unsafe int GetModelSerializingLen()
        {
            return Module1.dmvtCheckerboardMapperModelGetSerializingLen(mModel);
        }

        /// <summary>
        /// output must hold GetModelSerializingLen() bytes; false when there is no model.
        /// </summary>
        private unsafe bool ModelSerializing(byte[] output)
        {
            int len = this.GetModelSerializingLen();
            if (output == null || len <= 0 || output.Length < len)
            {
                return false;
            }
            fixed (byte* buf = output)
            {
                return Module1.dmvtCheckerboardMapperModelSerializing(mModel, (sbyte*)buf) == 1;
            }
        }
    }

}
