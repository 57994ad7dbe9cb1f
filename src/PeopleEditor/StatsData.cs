/*
 * Sets the range a character's total stat points are drawn from and the weight patterns to choose
 * between; defaults are 0 to 40 with an empty pattern list.
 */
using System.Collections.Generic;

namespace PeopleEditor
{
	public class StatsData
	{
		private const int kMinStatsSum = 0;
		private const int kMaxStatsSum = 40;

		public int bottomStatsSumBorder;
		public int topStatsSumBorder;

		public List<StatsPattern> patterns = null;

		public StatsData ()
		{
			bottomStatsSumBorder = kMinStatsSum;
			topStatsSumBorder = kMaxStatsSum;

			patterns = new List<StatsPattern>();
		}

		/// <summary>
		/// Deep copy: each pattern is copied into a new StatsPattern, so editing the copy leaves
		/// the source's patterns untouched.
		/// </summary>
		public StatsData (StatsData other)
		{
			bottomStatsSumBorder = other.bottomStatsSumBorder;
			topStatsSumBorder = other.topStatsSumBorder;

			patterns = new List<StatsPattern>();
			for (int i = 0; i < other.patterns.Count; i++)
			{
				patterns.Add(new StatsPattern(other.patterns[i]));
			}
		}
	}
}
