using System;
using System.Runtime.InteropServices;

namespace Delta
{
	public partial class CDmvtColorCutting
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		private unsafe void Initialize()
		{
			mParam = Module1.dmvtColorCutParamCreate();
			if (mParam == null)
				throw new OutOfMemoryException();
		}

		private unsafe int GetColorSpace()
		{
			return Module1.dmvtColorCutParamGetColorSpace(mParam);
		}

		private unsafe en_DMVT_FILTER_FIND_OBJECT_TYPE GetObjectType()
		{
			return Module1.dmvtColorCutParamGetObjectType(mParam);
		}

		/// <summary>
		/// Gets the red, green and blue ranges, upper and then lower per channel; the native call
		/// gives the blue pair before the green pair, as SetRGBThreshold passes them.
		/// </summary>
		private unsafe bool GetRGBThreshold(ref byte r_upper, ref byte r_low, ref byte g_upper, ref byte g_low, ref byte b_upper, ref byte b_low)
		{
			return Module1.dmvtColorCutParamGetRGBThreshold(mParam, ref r_upper, ref r_low, ref b_upper, ref b_low, ref g_upper, ref g_low) == 1;
		}

		private unsafe bool GetHSIThreshold(ref byte h_hi, ref byte h_low, ref byte s_hi, ref byte s_low, ref byte v_hi, ref byte v_low)
		{
			return Module1.dmvtColorCutParamGetHSIThreshold(mParam, ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low) == 1;
		}

		private unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtColorCutParamGetSerializingLen(mParam);
		}

		private unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtColorCutParamDeSerializing(mParam, n, buf));
		}
	}
}
