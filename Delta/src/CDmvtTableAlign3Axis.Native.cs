using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
	public partial class CDmvtTableAlign3Axis
	{
		/// <summary>
		/// Reads the parameter block back from "Parameters"; the motion pulse block is made anew for
		/// the camera number read back.
		/// </summary>
		protected unsafe CDmvtTableAlign3Axis(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			Initialize();
			SetCamNumber(1);
			NativeBlock.Get(info, "ParameterLen", "Parameters", (len, buf) => ParamDeSerializing(len, buf));
			FreeMotionPulseParam();
			mMotionPulseParam = Module1.dmvtMotionPulseParamCreate(GetCamNumber());
		}

		/// <summary>
		/// The pulses that CalcMotionPulse found (or SetMotionPulse set) for the three axes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetMotionPulse(out float dx, out float dy, out float dt)
		{
			return (Module1.dmvtMotionPulseParamGetPulse(mMotionPulseParam, out dx, out dy, out dt) == 1);
		}

		/// <summary>
		/// Replaces both native blocks with new ones for cam_number cameras; the old ones stay when
		/// either cannot be made.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetCamNumber(int cam_number)
		{
			void* param = Module1.dmvtTableAlign3AxisParamCreate(cam_number);
			void* pulse = Module1.dmvtMotionPulseParamCreate(cam_number);
			if (null == param || null == pulse)
			{
				Module1.dmvtTableAlign3AxisParamFree(param);
				Module1.dmvtMotionPulseParamFree(pulse);
				return false;
			}
			FreeMotionPulseParam();
			FreeTableAlign3AxisParam();
			mParam = param;
			mMotionPulseParam = pulse;
			return true;
		}

		private unsafe int GetCamNumber()
		{
			return Module1.dmvtTableAlign3AxisParamGetCamNumber(mParam);
		}

		private unsafe CDMVT_TA3AMC_TABLE_TYPE GetTableType()
		{
			return (CDMVT_TA3AMC_TABLE_TYPE)Module1.dmvtTableAlign3AxisParamGetTableType(mParam);
		}

		private unsafe float GetUmPerPulse()
		{
			return Module1.dmvtTableAlign3AxisParamGetUmPerPulse(mParam);
		}

		private unsafe void GetXYPulse(out float x, out float y)
		{
			Module1.dmvtTableAlign3AxisParamGetXYPulse(mParam, out x, out y);
		}

		private unsafe void GetAnglePulse(out float large_pulse, out float small_pulse)
		{
			Module1.dmvtTableAlign3AxisParamGetAnglePulse(mParam, out large_pulse, out small_pulse);
		}

		private unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtTableAlign3AxisParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ParamDeSerializing(int len, sbyte* buf)
		{
			return (Module1.dmvtTableAlign3AxisParamDeSerializing(mParam, len, buf) == 1);
		}
	}
}
