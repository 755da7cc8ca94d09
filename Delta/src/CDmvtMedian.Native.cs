namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	using NativeMethods = Delta.Module1;

	public partial class CDmvtMedian
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = NativeMethods.dmvtMedianParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe en_DMVT_FILTER_SCAN_DIR GetScanDir()
		{
			return NativeMethods.dmvtMedianParamGetScanDir(mParam);
		}

		unsafe en_DMVT_FILTER_MASK_TYPE GetMaskSize()
		{
			return NativeMethods.dmvtMedianParamGetMaskType(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return NativeMethods.dmvtMedianParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => NativeMethods.dmvtMedianParamDeSerializing(mParam, n, buf));
		}
	}
}
