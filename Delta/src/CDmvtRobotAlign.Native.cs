namespace Delta {
    using System;
    using System.Runtime.Serialization;

    public partial class CDmvtRobotAlign
    {
        /// <summary>
        /// Reads back the parameter block, the positions, the direction and the search regions that
        /// GetObjectData wrote.
        /// </summary>
        protected CDmvtRobotAlign(SerializationInfo info, StreamingContext context) : base()
        {
            bool bIsSuccessful = false;

            try
            {
                Initialize();
                unsafe
                {
                    NativeBlock.Get(info, "ParameterLen", "Parameters", (len, buf) => ParamDeSerializing(len, buf));
                }
                mOptDir = info.GetInt32("OptDirection");
                mRefPosX = info.GetSingle("RefPosX");
                mRefPosY = info.GetSingle("RefPosY");
                mAlignPosX = info.GetSingle("AlignPosX");
                mAlignPosY = info.GetSingle("AlignPosY");
                mAlignAngle = info.GetSingle("AlignAngle");
                DeSerializeAlgoBaseData(info, context);

                bIsSuccessful = true;
            }
            finally
            {
                if (!bIsSuccessful)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// "ParameterLen", then the parameter bytes as "Parameters" when there are any, then the
        /// direction and the positions under their properties' names, then the search regions.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int len = GetParamSerializingLen();
                info.AddValue("ParameterLen", len > 0 ? len : 0);
                if (len > 0)
                {
                    byte[] buf = new byte[len];
                    if (!ParamSerializing(buf))
                        throw new SerializationException("the parameters cannot be serialized");
                    info.AddValue("Parameters", buf, buf.GetType());
                }
                info.AddValue("OptDirection", mOptDir);
                info.AddValue("RefPosX", mRefPosX);
                info.AddValue("RefPosY", mRefPosY);
                info.AddValue("AlignPosX", mAlignPosX);
                info.AddValue("AlignPosY", mAlignPosY);
                info.AddValue("AlignAngle", mAlignAngle);
                SerializeAlgoBaseData(info, context);
            }
        }

        /// <summary>
        /// The correction of the last successful Execute: the robot move (and turn, in XY_THETA
        /// mode) that brings the mark at AlignPosX/Y, turned by AlignAngle, onto RefPosX/Y.
        /// </summary>
        public Robot_Align_Output GetRobotAlignOutput()
        {
            return mOutput is Robot_Align_Output output ? output : default(Robot_Align_Output);
        }

        /// <summary>
        /// Creates the native param block; throws when it cannot, so that the constructors release
        /// what the base holds.
        /// </summary>
        unsafe private void Initialize()
        {
            mParam = Module1.dmvtRobotAlignParamCreate();
            if (mParam == null)
            {
                throw new OutOfMemoryException();
            }
            mOutput = new Robot_Align_Output(0f, 0f, 0f);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe private bool RobotAlignApply()
        {
            if (Module1.dmvtRobotAlignApply(mParam, mRefPosX, mRefPosY, mAlignPosX, mAlignPosY, mAlignAngle, mOptDir, out float x, out float y, out float angle) == 1)
            {
                mOutput = new Robot_Align_Output(x, y, angle);
                return true;
            }
            return false;
        }

        unsafe private DMVT_ROBOT_ALIGN_MODE GetAlignMode()
        {
            return (DMVT_ROBOT_ALIGN_MODE)Module1.dmvtRobotAlignGetMode(mParam);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe private bool GetEyesOnHand()
        {
            return Module1.dmvtRobotAlignGetEyesOnHand(mParam) == 1;
        }

        unsafe private void GetOffset(out int x, out int y, out int angle)
        {
            Module1.dmvtRobotAlignGetOffset(mParam, out x, out y, out angle);
        }

        unsafe private int GetParamSerializingLen()
        {
            return Module1.dmvtRobotAlignParamGetSerializingLen(mParam);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe private bool ParamDeSerializing(int len, sbyte* buf)
        {
            return Module1.dmvtRobotAlignParamDeSerializing(mParam, len, buf) == 1;
        }
    }
}
