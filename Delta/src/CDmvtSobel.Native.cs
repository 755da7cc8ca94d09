using System;
using System.Runtime.InteropServices;
using MainDmvt = Delta.Module1;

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
			mParam = MainDmvt.dmvtSobelParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe en_DMVT_FILTER_SCAN_DIR GetScanDir()
		{
			return MainDmvt.dmvtSobelParamGetScanDir(mParam);
		}

		unsafe en_DMVT_FILTER_MASK_TYPE GetMaskSize()
		{
			return MainDmvt.dmvtSobelParamGetMaskType(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return MainDmvt.dmvtSobelParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => MainDmvt.dmvtSobelParamDeSerializing(mParam, n, buf));
		}
	}
}
