using System;
using System.Runtime.InteropServices;

namespace Delta
{
	public partial class CDmvtClosing
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = Module1.dmvtClosingParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe en_DMVT_FILTER_SCAN_DIR GetScanDir()
		{
			return Module1.dmvtClosingParamGetScanDir(mParam);
		}

		unsafe en_DMVT_FILTER_MASK_TYPE GetMaskSize()
		{
			return Module1.dmvtClosingParamGetMaskType(mParam);
		}

		unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtClosingParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtClosingParamDeSerializing(mParam, n, buf));
		}
	}
}
