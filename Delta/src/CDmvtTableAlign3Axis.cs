/*
 * Wraps two native handles, a table-alignment parameter and a motion-pulse parameter, and passes
 * them to Module1 functions that report success by returning 1. The pulse angle and XY properties
 * pair with getters elsewhere in the partial class: each setter reads the current pair, replaces
 * one half and writes both back. Most setters here raise PropertyChanged only when the native call
 * succeeds. Serialization copies the alignment parameter into a byte buffer sized by
 * GetParamSerializingLen. Dispose releases both handles and nulls them, so a second Dispose frees
 * nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Delta
{
	/// <summary>
	/// 3축 무빙 테이블 정렬 기능을 담고있는 3축 테이블 정렬 클래스
	/// </summary>
	[System.Serializable]
	public partial class CDmvtTableAlign3Axis :System.Exception , System.Runtime.Serialization.ISerializable , System.ComponentModel.INotifyPropertyChanged , System.IDisposable
	{
		/// <summary>
		/// 테이블 정렬 기능 파라메터。
		/// </summary>
		[NonSerialized]
		private unsafe void* mParam = null;

		/// <summary>
		/// 모션 펄스 계산용 파라메터。
		/// </summary>
		[NonSerialized]
		private unsafe void* mMotionPulseParam = null;

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The constructor calls this first so both handles start null; a handle assigned before it
        /// would be dropped without being freed.
        /// </summary>
        private unsafe void Initialize()
		{
			mParam = null;
			mMotionPulseParam = null;
		}

		/// <summary>
		/// 모션 펄스 계산용 파라메터를 해제한다。
		/// </summary>
		private unsafe void FreeMotionPulseParam()
		{
			if (null != mMotionPulseParam)
			{
				Module1.dmvtMotionPulseParamFree(mMotionPulseParam);
			}

			// Nulling after the free makes a repeated call, such as a second Dispose, skip the
			// native free.
			mMotionPulseParam = null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetUmPerPulse(float value)
		{
			// Any native result other than 1 maps to false, and the UmPerPulse setter uses that to
			// decide whether to notify.
			return (Module1.dmvtTableAlign3AxisParamSetUmPerPulse(mParam, value) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetXYPulse(float x, float y)
		{
			return (Module1.dmvtTableAlign3AxisParamSetXYPulse(mParam, x, y) == 1);
		}

		/// <summary>
		/// 테이블 정렬 기능 파라메터를 해제한다。
		/// </summary>
		private unsafe void FreeTableAlign3AxisParam()
		{
			if(null != mParam)
			{
				Module1.dmvtTableAlign3AxisParamFree(mParam);
			}

			mParam = null;
		}		

		[return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SetTableType(CDMVT_TA3AMC_TABLE_TYPE type)
		{
            // The managed enum is cast straight to the native enum, so the two must keep the same
            // numeric values.
            return (Module1.dmvtTableAlign3AxisParamSetTableType(mParam, (en_DMVT_TA3AMC_TABLE_TYPE)type) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ParamSerializing(byte[] output)
		{
			sbyte* psp;
			bool success = false;
			System.IntPtr ptr = System.IntPtr.Zero;
			// The size comes from the native side, so the caller's array must hold at least len
			// bytes or Marshal.Copy throws.
			int len = GetParamSerializingLen();
			if (null != output && len > 0)
			{
				ptr = Module1.wi((uint)len);   // MNMalloc 으로 메모리 할당
				if (ptr != System.IntPtr.Zero)
				{
					psp = (sbyte*)ptr.ToPointer();
					if (null != psp)
					{
						// Data is copied only after the native serializer succeeds; on failure
						// output stays untouched and false is returned.
						if (Module1.dmvtTableAlign3AxisParamSerializing(mParam, psp) == 1)
						{
							success = true;

							IntPtr unmanagedPointer = new System.IntPtr(psp);
							System.Runtime.InteropServices.Marshal.Copy(unmanagedPointer, output, 0, len);
						}
					}
				}
			}

			// This runs on every path that got a non-zero pointer, including serializer failure,
			// so the temporary buffer is released before returning.
			if (ptr != System.IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);  // MNMalloc 으로 할당된 메모리 해제
			}

			return success;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetAnglePulse(float large_pulse, float small_pulse)
		{
			return (Module1.dmvtTableAlign3AxisParamSetAnglePulse(mParam, large_pulse, small_pulse) == 1);
		}

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The CamNumber setter raises PropertyChanged only if SetCamNumber returns true; no
        /// handler can be subscribed yet during construction.
        /// </summary>
        public CDmvtTableAlign3Axis(int cam_number)
		{
			Initialize();

			CamNumber = cam_number;
		}

        /// <summary>
        /// ParameterLen is always written when info is non-null, and Parameters only when the
        /// length is positive. For example, len 64 gives a 64-byte buffer filled by
        /// ParamSerializing. If that fails, a SerializationException is thrown after ParameterLen
        /// has already been added.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (null != info)
            {
                int len = GetParamSerializingLen();
                if (len > 0)
                {
                    info.AddValue("ParameterLen", len);
                    byte[] buf = new byte[len];
                    if (null != buf)
                    {
                        if (!ParamSerializing(buf))
                            throw new System.Runtime.Serialization.SerializationException("the parameters cannot be serialized");
                        info.AddValue("Parameters", buf, buf.GetType());
                    }

                }
                else
                {
                    info.AddValue("ParameterLen", 0);
                }
            }
        }

        // 관련 파라메터에 대한 메모리 할당을 해제한다
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The native handles are released only when disposing is true; with false nothing is
            // freed.
            if (disposing)
            {
                FreeMotionPulseParam();
                FreeTableAlign3AxisParam();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Train()
		{
			// Only mParam is passed, so this sees whatever values the earlier setters stored
			// there.
			return (Module1.dmvtTableAlign3AxisTrainData(mParam) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CalcMotionPulse()
		{
			// Both handles go to one call; SetRefImgPos, SetCurImgPos and SetMotionPulse write to
			// mMotionPulseParam, so they change what this call receives.
			return (Module1.dmvtCalcMotionPulse(mParam, mMotionPulseParam) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetRefImgPos(int cam_id, float x, float y)
		{
			return (Module1.dmvtMotionPulseParamSetRefImgPos(mMotionPulseParam, cam_id, x, y) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetCurImgPos(int cam_id, float x, float y)
		{
			return (Module1.dmvtMotionPulseParamSetCurImgPos(mMotionPulseParam, cam_id, x, y) == 1);
		}


		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetPulseLimit(float v1, float v2, float v3)
		{
			return (Module1.dmvtTableAlign3AxisParamSetPulseLimit(mParam, v1, v2, v3) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetMotionPulse(float dx, float dy, float dt)
		{
			return (Module1.dmvtMotionPulseParamSetPulse(mMotionPulseParam, dx, dy, dt) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetImagePosition(int cam_id,int idx, float x, float y)
		{
			// Unlike the ref and current positions, these go into mParam and carry an index, so
			// one camera can hold several positions.
			return (Module1.dmvtTableAlign3AxisParamSetImagePos(mParam, cam_id,idx,x,y) == 1);
		}

        public float SmallPulseAngle
        {
            get
            {
                GetAnglePulse(out float _, out float small);
                return small;
            }
            set
            {
                // The large value is read first so SetAnglePulse, which takes both, gets it back
                // unchanged. For example, with large 2.0 and small 0.5, setting 0.8 sends (2.0,
                // 0.8).
                GetAnglePulse(out float large, out float _);

                if (SetAnglePulse(large, value))
                {
                    OnPropertyChanged(nameof(SmallPulseAngle));
                }
            }
        }

        public float LargePulseAngle
        {
            get
            {
                GetAnglePulse(out float large, out float _);
                return large;
            }
            set
            {
                // This follows the same pattern: small is kept and only large is replaced.
                GetAnglePulse(out float _, out float small);

                if (SetAnglePulse(value, small))
                {
                    OnPropertyChanged(nameof(LargePulseAngle));
                }
            }
        }

        public float PulseX
        {
            get
            {
                GetXYPulse(out float x, out float _);
                return x;
            }
            set
            {
                // Y is preserved because SetXYPulse always writes both axes together.
                GetXYPulse(out float _, out float y);

                if (SetXYPulse(value, y))
                {
                    OnPropertyChanged(nameof(PulseX));
                }
            }
        }

        public float PulseY
        {
            get
            {
                GetXYPulse(out float _, out float y);
                return y;
            }
            set
            {
                // X is preserved for the same reason before Y is replaced.
                GetXYPulse(out float x, out float _);

                if (SetXYPulse(x, value))
                {
                    OnPropertyChanged(nameof(PulseY));
                }
            }
        }

        public int CamNumber
        {
            get => GetCamNumber();
            set
            {
                // Notification depends only on the native result, so setting the current value
                // again still raises PropertyChanged if the call succeeds.
                if (SetCamNumber(value))
                {
                    OnPropertyChanged(nameof(CamNumber));
                }
            }
        }

        public CDMVT_TA3AMC_TABLE_TYPE TableType
        {
            get => GetTableType();
            set
            {
                if (SetTableType(value))
                {
                    OnPropertyChanged(nameof(TableType));
                }
            }
        }

        public float UmPerPulse
        {
            get => GetUmPerPulse();
            set
            {
                if (SetUmPerPulse(value))
                {
                    OnPropertyChanged(nameof(UmPerPulse));
                }
            }
        }
	}
}
