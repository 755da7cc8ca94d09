/*
 * Wraps the native subtraction parameter block, a native bounding box and two managed output
 * images. Initialize builds all four. The getters read position, offset, method and opening count
 * from the param block, SetBBox writes the box, and ParamDeSerializing refills the param block.
 */
using System;
using System.Runtime.InteropServices;

namespace Delta
{
	public partial class CDmvtSubtraction
	{
		/// <summary>
		/// Creates the native param block and bounding box and the output images; throws when the
		/// native side cannot, so that the constructors release what the base holds.
		/// </summary>
		private unsafe void Initialize()
		{
			// Both native objects and both images are created before the check, so a failed create
			// still leaves the others in their fields when the exception is thrown.
			this.mParam = Module1.dmvtSubtractionParamCreate();
			this.mBbox = Module1.dmvtBBoxCreate();
			this.mOutputImage = new CDmvtImage();
			this.mOutputImageMask = new CDmvtImage();
			if (this.mParam == null || this.mBbox == null)
			{
				throw new OutOfMemoryException();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool GetXY(ref float x, ref float y)
		{
			return Module1.dmvtSubtractionParamGetXY(this.mParam, ref x, ref y) == 1;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool GetOffset(ref float x, ref float y, ref float theta)
		{
			// Fills x, y and theta in place and gives true only when the native call answers 1.
			return Module1.dmvtSubtractionParamGetOffset(this.mParam, ref x, ref y, ref theta) == 1;
		}

		private unsafe en_DMVT_SUBTRACTION_METHOD GetMethod()
		{
			return Module1.dmvtSubtractionParamGetMethod(this.mParam);
		}

		private unsafe int GetFilterCnt()
		{
			// The filter count is the native opening count.
			return Module1.dmvtSubtractionParamGetOpeningCnt(this.mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetBBox(short x, short y, short w, short h)
		{
			// The box takes shorts, so each value must lie from -32768 to 32767.
			return Module1.dmvtBBoxSet(this.mBbox, x, y, w, h) == 1;
		}

		private unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtSubtractionParamGetSerializingLen(this.mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtSubtractionParamDeSerializing(this.mParam, n, buf));
		}
	}
}
