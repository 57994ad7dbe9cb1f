/*
 * Four stat weights, defaulting to 25 each for a sum of 100. GetPatternForRarity reads them as
 * relative weights and returns a new instance whose fields hold whole point counts instead.
 */
namespace PeopleEditor
{
	public class StatsPattern
	{
		public int strengthPercent;

		public int speedPercent;

		public int intelligencePercent;

		public int charismaPercent;

		public StatsPattern()
		{
			Reset();
		}

		public StatsPattern(StatsPattern other)
		{
			strengthPercent = other.strengthPercent;
			speedPercent = other.speedPercent;
			intelligencePercent = other.intelligencePercent;
			charismaPercent = other.charismaPercent;
		}

		public void Reset()
		{
			strengthPercent = 25;
			speedPercent = 25;
			intelligencePercent = 25;
			charismaPercent = 25;
		}

	}
}
