namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	using NativeMethods = Delta.Module1;

	public partial class CDmvtInverting
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = NativeMethods.dmvtInvertingParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe int GetParamSerializingLen()
		{
			return NativeMethods.dmvtInvertingParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => NativeMethods.dmvtInvertingParamDeSerializing(mParam, n, buf));
		}
	};
}
