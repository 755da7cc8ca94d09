namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	using NativeMethods = Delta.Module1;

	public partial class CDmvtIntensityAdjustment
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = NativeMethods.dmvtIntensityAdjustmentParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe float GetSlpoe()
		{
			return NativeMethods.dmvtIntensityAdjustmentParamGetSlope(mParam);
		}

		unsafe short GetPixelOffset()
		{
			return NativeMethods.dmvtIntensityAdjustmentParamGetPixelOffset(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return NativeMethods.dmvtIntensityAdjustmentParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => NativeMethods.dmvtIntensityAdjustmentParamDeSerializing(mParam, n, buf));
		}
	};
}
