namespace Delta
{
	using System;
	using System.Runtime.InteropServices;

	public partial class CDmvtIntensity
	{
		/// <summary>
		/// Creates the native param block and output and the transform; throws when a handle cannot
		/// be made, so that the constructors release what was made.
		/// </summary>
		unsafe void Initialize()
		{
			mParam = Module1.dmvtIntensityParamCreate();
			mOutput = Module1.dmvtIntensityOutputCreate();
			mTrans = new CDmvtRigidTrans();
			if ((mParam == null) || (mOutput == null))
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtIntensityParamGetSerializingLen(mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtIntensityParamDeSerializing(mParam, n, buf));
		}

		/// <summary>
		/// The native box is made on first use.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool SetBBox(short x, short y, short w, short h)
		{
			if (mBbox == null)
			{
				mBbox = Module1.dmvtBBoxCreate();
			}
			return Module1.dmvtBBoxSet(mBbox, x, y, w, h) == 1;
		}

		/// <summary>
		/// The average, standard deviation, maximum and minimum of the last successful run; null
		/// before any.
		/// </summary>
		public unsafe CDmvtPixelStatisticsOutput CloneOutput()
		{
			float avg = 0.0F, std = 0.0F;
			byte max_val = 0, min_val = 0;

			if (Module1.dmvtIntensityOutputGet(mOutput, &avg, &std, &max_val, &min_val) != 1)
			{
				return null;
			}
			return new CDmvtPixelStatisticsOutput(avg, std, max_val, min_val);
		}

		/// <summary>
		/// Measures the gray pixels of gray inside the box where mask is not 0 (the mask is already
		/// placed by trans) into the native output; false when there are none.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool Execute(CDmvtImage gray, CDmvtImage mask, CDmvtRigidTrans trans)
		{
			return Module1.dmvtRunIntensity(gray.GetHandle(), mask.GetHandle(), mBbox, mParam, mOutput) == 1;
		}
	};
}
