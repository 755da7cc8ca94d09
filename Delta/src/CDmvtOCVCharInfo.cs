/*
 * Serializable value struct holding a character's score, ratio and index plus four corner points,
 * each stored as separate X and Y integers.
 */
namespace Delta
{
	using System;

	[Serializable]
	public struct CDmvtOCVCharInfo
	{
		public float mScore, mRatio;
		public int mCharIdx;
		/// <summary>
		/// Corners C0 to C3 take the constructor arguments x0,y0 through x3,y3 in order.
		/// </summary>
		public int mCharCornerC0X, mCharCornerC0Y;
		public int mCharCornerC1X, mCharCornerC1Y;
		public int mCharCornerC2X, mCharCornerC2Y;
		public int mCharCornerC3X, mCharCornerC3Y;

		public CDmvtOCVCharInfo(float score, float ratio, int idx,
			             int x0, int y0, int x1, int y1,
						 int x2, int y2, int x3, int y3)
		{
			mScore = score; mRatio = ratio; mCharIdx = idx;
			mCharCornerC0X = x0; mCharCornerC0Y = y0;
			mCharCornerC1X = x1; mCharCornerC1Y = y1;
			mCharCornerC2X = x2; mCharCornerC2Y = y2;
			mCharCornerC3X = x3; mCharCornerC3Y = y3;

		}
	};

}
