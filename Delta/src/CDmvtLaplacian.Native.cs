namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	using NativeMethods = Delta.Module1;

	public partial class CDmvtLaplacian
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = NativeMethods.dmvtLaplacianParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe en_DMVT_FILTER_MASK_TYPE GetMaskSize()
		{
			return NativeMethods.dmvtLaplacianParamGetMaskType(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return NativeMethods.dmvtLaplacianParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => NativeMethods.dmvtLaplacianParamDeSerializing(mParam, n, buf));
		}
	}
}
