using System;
using System.Runtime.InteropServices;

namespace Delta
{
	public partial class CDmvtSkeletonPath
	{
		/// <summary>
		/// Creates the native param block; throws when it cannot, so that the constructors release
		/// what the base holds.
		/// </summary>
		unsafe private void Initialize()
		{
			mParam = Module1.dmvtSkeletonPathParamCreate();
			if (mParam == null)
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe private int GetParamSerializingLen()
		{
			return Module1.dmvtSkeletonPathParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe private bool ParamDeSerializing(int len, Byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtSkeletonPathParamDeSerializing(mParam, n, buf));
		}

		/// <summary>
		/// Turns the pixels inside the search regions, placed by the locate source, into the
		/// skeleton of the objects there (255 on it, 0 off it).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Execute(CDmvtImage img)
		{
			return FilterProcess(img, GetLocateSource(), mParam);
		}
	};
}
