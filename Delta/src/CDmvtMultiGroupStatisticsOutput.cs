/*
 * Serializable result holder for maximum, minimum and average values and four position indices.
 * Values are set through the full constructor or internal setters, so code outside this assembly
 * can only read them. The parameterless constructor sets everything to zero.
 */
namespace Delta
{
	using System;

	[Serializable]
	public class CDmvtMultiGroupStatisticsOutput
	{
		private double mMaxValue;
		private double mMinValue;
		private double mAvgValue;
		private int mMaxPosIdx;
		private int mMinPosIdx;
		private int mEndPosIdx;
		private int mStartPosIdx;

		/// <summary>
		/// Parameters named dist map to the Value fields: max_dist becomes MaxValue, min_dist
		/// becomes MinValue and avg_dist becomes AvgValue.
		/// </summary>
		public CDmvtMultiGroupStatisticsOutput(double max_dist, double min_dist,
			                        double avg_dist, int max_pos_idx,
									int min_pos_idx, int end_pos_idx, int start_pos_idx)
		{
			mMaxValue = max_dist;
			mMinValue = min_dist;
			mAvgValue = avg_dist;
			mMaxPosIdx = max_pos_idx;
			mMinPosIdx = min_pos_idx;
			mEndPosIdx = end_pos_idx;
			mStartPosIdx = start_pos_idx;
		}
		/// <summary>
		/// Leaves every value and index at zero, so an unset result cannot be told apart from a
		/// real all-zero result.
		/// </summary>
		public CDmvtMultiGroupStatisticsOutput()
		{
			mMaxValue = 0.0;
			mMinValue = 0.0;
			mAvgValue = 0.0;
			mMaxPosIdx = 0;
			mMinPosIdx = 0;
			mEndPosIdx = 0;
			mStartPosIdx = 0;
		}
		public int StartPosIdx
		{
			get
			{
				return mStartPosIdx;
			}
			internal set
			{
				mStartPosIdx = value;
			}
		}

		public int EndPosIdx
		{
			get
			{
				return mEndPosIdx;
			}
			internal set
			{
				mEndPosIdx = value;
			}
		}

		public int MaxPosIdx
		{
			get
			{
				return mMaxPosIdx;
			}
			internal set
			{
				mMaxPosIdx = value;
			}
		}


		public int MinPosIdx
		{
			get
			{
				return mMinPosIdx;
			}
			internal set
			{
				mMinPosIdx = value;
			}
		}

		public double MaxValue
		{
			get
			{
				return mMaxValue;
			}
			internal set
			{
				mMaxValue = value;
			}
		}
		public double MinValue
		{
			get
			{
				return mMinValue;
			}
			internal set
			{
				mMinValue = value;
			}
		}

		public double AvgValue
		{
			get
			{
				return mAvgValue;
			}
			internal set
			{
				mAvgValue = value;
			}
		}
	};
}
