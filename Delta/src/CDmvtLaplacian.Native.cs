namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	public partial class CDmvtLaplacian
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = Module1.dmvtLaplacianParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe en_DMVT_FILTER_MASK_TYPE GetMaskSize()
		{
			return Module1.dmvtLaplacianParamGetMaskType(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtLaplacianParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtLaplacianParamDeSerializing(mParam, n, buf));
		}
	}
}
