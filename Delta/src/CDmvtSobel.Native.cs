using System;
using System.Runtime.InteropServices;

namespace Delta
{
	public partial class CDmvtSobel
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = Module1.dmvtSobelParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe en_DMVT_FILTER_SCAN_DIR GetScanDir()
		{
			return Module1.dmvtSobelParamGetScanDir(mParam);
		}

		unsafe en_DMVT_FILTER_MASK_TYPE GetMaskSize()
		{
			return Module1.dmvtSobelParamGetMaskType(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtSobelParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtSobelParamDeSerializing(mParam, n, buf));
		}
	}
}
