namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	public partial class CDmvtIntensityAdjustment
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = Module1.dmvtIntensityAdjustmentParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe float GetSlope()
		{
			return Module1.dmvtIntensityAdjustmentParamGetSlope(mParam);
		}

		unsafe short GetPixelOffset()
		{
			return Module1.dmvtIntensityAdjustmentParamGetPixelOffset(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtIntensityAdjustmentParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtIntensityAdjustmentParamDeSerializing(mParam, n, buf));
		}
	};
}
