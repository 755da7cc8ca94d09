namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	public partial class CDmvtInverting
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = Module1.dmvtInvertingParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtInvertingParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtInvertingParamDeSerializing(mParam, n, buf));
		}
	};
}
