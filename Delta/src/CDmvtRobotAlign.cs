/*
 * Defines the alignment result struct and the main part of CDmvtRobotAlign, which wraps a native
 * parameter block reached through Module1 calls. AlignMode, EyeOnHand and the three Delta offsets
 * read and write that block directly. The reference and align positions, the angle and the
 * direction are managed fields that are handed to the native apply call on every Execute. Train
 * and SetXY forward to the block. Both Execute overloads run RobotAlignApply, which replaces the
 * stored output only on success. Dispose frees the block through RELEASE_OBJECTS before the base
 * class releases its own data.
 */
namespace Delta {
    using System;

    /// <summary>
    /// Serializable triple of X, Y and angle taken from the native apply call. The default value is
    /// all zeros, and GetRobotAlignOutput returns that default when no result is held.
    /// </summary>
    [Serializable]public struct Robot_Align_Output
    {
        private float mPosX;

        private float mPosY;

        private float mAngle;

        /// <summary>
        /// Holds an alignment result; the setters are internal, so only this library can change it
        /// after construction.
        /// </summary>
        public Robot_Align_Output(float x, float y, float angle)
        {
            mPosX = x;
            mPosY = y;
            mAngle = angle;
        }

        public float X { get => mPosX; internal set => mPosX = value; }

        public float Y { get => mPosY; internal set => mPosY = value; }

        public float Angle { get => mAngle; internal set => mAngle = value; }
    }

    [Serializable]public partial class CDmvtRobotAlign : CDmvtAlgoBase
    {
        /// <summary>
        /// Kept as an int so it can be passed straight to the native apply call and stored under
        /// OptDirection. The property casts it to and from the enum.
        /// </summary>
        private int mOptDir;

        /// <summary>
        /// Together with the other position fields and AlignAngle, this is not stored in the native
        /// block. For that reason GetObjectData writes these fields separately from the Parameters
        /// bytes.
        /// </summary>
        private float mRefPosX;

        private float mRefPosY;

        private float mAlignPosX;

        private float mAlignPosY;

        private float mAlignAngle;

        /// <summary>
        /// Native parameter block owned by this instance. It is created in Initialize and freed
        /// only in RELEASE_OBJECTS. It is NonSerialized because its contents travel as the
        /// Parameters byte array.
        /// </summary>
        [NonSerialized]unsafe private void* mParam;

        /// <summary>
        /// Stored as a boxed ValueType, so RELEASE_OBJECTS disposes it only if the boxed type
        /// implements IDisposable.
        /// </summary>
        private System.ValueType mOutput;

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe private bool SetEyesOnHand([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool eyesOnHand)
        {
            int val = eyesOnHand ? 1 : 0;
            // Native calls report success as 1; any other return value is treated as failure.
            return Module1.dmvtRobotAlignSetEyesOnHand(mParam, val) == 1;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe private bool SetOffset(int x, int y, int angle)
        {
            return Module1.dmvtRobotAlignSetOffset(mParam, x, y, angle) == 1;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe private bool SetAlignMode(DMVT_ROBOT_ALIGN_MODE mode)
        {
            // The managed mode is cast straight to the native enum type with no range check, so
            // the native setter alone decides whether a value is accepted.
            return Module1.dmvtRobotAlignSetMode(mParam, (st_ROBOT_ALIGN_MODE)mode) == 1;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe private bool ParamSerializing(byte[] output)
        {
            IntPtr buffer = IntPtr.Zero;
            // The native serializer writes exactly this many bytes, so output must hold at least
            // buffer_len bytes or Marshal.Copy throws.
            int buffer_len = GetParamSerializingLen();

            bool bResult = false;

            if ((output != null) && (buffer_len > 0))
            {
                buffer = Module1.wi((uint)buffer_len);

                if (buffer != IntPtr.Zero)
                {
                    sbyte* buffer_addr = (sbyte*)buffer.ToPointer();

                    if ((buffer_addr != null) && (Module1.dmvtRobotAlignParamSerializing(mParam, buffer_addr) == 1))
                    {
                        bResult = true;
                        IntPtr dp = new IntPtr(buffer_addr);
                        // Copies buffer_len bytes to the start of output; any extra elements of a
                        // longer array keep their previous values.
                        System.Runtime.InteropServices.Marshal.Copy(dp, output, 0, buffer_len);
                    }
                }
            }

            // The native buffer is freed on every path, including when serializing fails after
            // allocation.
            if (buffer != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }

            return bResult;
        }

        /// <summary>
        /// If Initialize throws, for example when the native block cannot be created, the base is
        /// disposed and the exception still reaches the caller.
        /// </summary>
        public CDmvtRobotAlign() : base()
        {
            bool bIsSuccessful = false;

            try
            {
                Initialize();

                bIsSuccessful = true;
            }
            finally
            {
                if (!bIsSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// No managed copy of the mode exists, so it survives serialization only inside the native
        /// Parameters bytes.
        /// </summary>
        public DMVT_ROBOT_ALIGN_MODE AlignMode
        {
            get => GetAlignMode();
            set
            {
                // Change notification is raised only when the native engine accepts the mode.
                if (SetAlignMode(value))
                {
                    OnPropertyChanged("AlignMode");
                }
            }
        }

        /// <summary>
        /// The flag lives in the native block like the mode, and the notification is raised only
        /// when the native setter returns 1.
        /// </summary>
        public bool EyeOnHand
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get => GetEyesOnHand();
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (SetEyesOnHand(value))
                {
                    OnPropertyChanged("EyeOnHand");
                }
            }
        }

        public int DeltaX
        {
            get
            {
                // All three offsets live together in the native object, so each property reads the
                // current triple and writes it back with one value changed.
                GetOffset(out int x, out int _, out int _);

                return x;
            }
            // This is a read-modify-write of the native triple. For example, with offsets (5, 7,
            // 90), setting 12 sends (12, 7, 90). A rejected value leaves the triple unchanged and
            // raises no notification.
            set
            {
                GetOffset(out int _, out int y, out int angle);

                if (SetOffset(value, y, angle))
                {
                    OnPropertyChanged("DeltaX");
                }
            }
        }

        public int DeltaY
        {
            get
            {
                GetOffset(out int _, out int y, out int _);

                return y;
            }
            set
            {
                GetOffset(out int x, out int _, out int angle);
                if (SetOffset(x, value, angle))
                {
                    OnPropertyChanged("DeltaY");
                }
            }
        }

        public int DeltaAngle
        {
            get
            {
                GetOffset(out int _, out int _, out int angle);

                return angle;
            }
            set
            {
                GetOffset(out int x, out int y, out int _);

                if (SetOffset(x, y, value))
                {
                    OnPropertyChanged("DeltaAngle");
                }
            }
        }

        /// <summary>
        /// These five setters store any value and always notify. Nothing is validated or sent to
        /// the native block until Execute passes the values to the apply call.
        /// </summary>
        public float RefPosX { get => mRefPosX; set { mRefPosX = value; OnPropertyChanged("RefPosX"); } }

        public float RefPosY { get => mRefPosY; set { mRefPosY = value; OnPropertyChanged("RefPosY"); } }

        public float AlignPosX { get => mAlignPosX; set { mAlignPosX = value; OnPropertyChanged("AlignPosX"); } }

        public float AlignPosY { get => mAlignPosY; set { mAlignPosY = value; OnPropertyChanged("AlignPosY"); } }

        public float AlignAngle { get => mAlignAngle; set { mAlignAngle = value; OnPropertyChanged("AlignAngle"); } }

        /// <summary>
        /// The enum is stored as an int field; any int casts back without a check.
        /// </summary>
        public DMVT_ROBOT_OPT_DIRECTION OptDirection { get => (DMVT_ROBOT_OPT_DIRECTION)mOptDir;  set { mOptDir = (Int32)value; OnPropertyChanged("OptDirection"); } }


        /// <summary>
        /// Train and SetXY act only on the native block, report success only when it returns 1, and
        /// raise no property notification.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe public bool Train()
        {
            return Module1.dmvtRobotAlignTrain(mParam) == 1;
        }

        /// <summary>
        /// idx is passed through without a check; any range handling happens in the native call.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe public bool SetXY(Int32 idx, float x, float y)
        {
            return Module1.dmvtRobotAlignSetXY(mParam, idx, x, y) == 1;
        }

        /// <summary>
        /// The image and transforms are not used; both overloads only apply the trained robot
        /// alignment.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            // When the native apply fails, this returns false and the previous output is kept.
            return RobotAlignApply();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            return this.RobotAlignApply();
        }

        unsafe private void RELEASE_OBJECTS()
        {
            // The native parameter block is freed once and then cleared, so a repeated release
            // does nothing.
            if (mParam != null)
            {
                Module1.dmvtRobotAlignParamFree(mParam);
            }

            mParam = null;

            (mOutput as IDisposable)?.Dispose();
            // After this, GetRobotAlignOutput returns the all-zero default.
            mOutput = null;
        }

        #region Standard IDisposable Pattern

        /// <summary>
        /// The native block is released only when disposing is true. On the finalizer path only the
        /// base runs, so mParam is not freed there.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        override protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    RELEASE_OBJECTS();
                }
                finally
                {
                    // This runs even if RELEASE_OBJECTS throws, so the base always releases its
                    // own data.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion Standard IDisposable Pattern
    }
}
