/*
 * One user-level band holding a StatsData per rarity. A fresh band spans level 0 to MaxUserLevel
 * with default data, which is the fallback GetPatternForRarity uses when no band matches.
 */
namespace PeopleEditor
{
	public class StatsByUserLevel
	{
		public const int MaxUserLevel = 50;
		public const int MinUserLevel = 0;
			
		public int bottomUserLevelBorder;
		public int topUserLevelBorder;

		public StatsData ordinaryData;
		public StatsData rareData;
		public StatsData uniqueData;

		public StatsByUserLevel ()
		{
			ordinaryData = new StatsData();
			rareData = new StatsData();
			uniqueData = new StatsData();

			bottomUserLevelBorder = 0;
			topUserLevelBorder = MaxUserLevel;
		}
	}
}
