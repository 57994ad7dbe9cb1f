/*
 * Turns designer-tuned tables into a concrete stat spread for a new character. Load reads the JSON
 * stored under Key through the app resource manager and deserializes the whole holder.
 * GetPatternForRarity then picks the level band for a user level and that band's data for a
 * rarity. It draws a random total within that data's bounds, chooses a random weight pattern, and
 * splits the total into whole points across four stats in proportion to the pattern's weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PeopleEditor
{
	public class HumanStatsHolder
	{
		public const string Key = "pg_stats";

		public List<StatsByUserLevel> statsByLevel;

		public HumanStatsHolder ()
		{
			statsByLevel = new List<StatsByUserLevel>();
		}

		public static HumanStatsHolder Load()
		{
			var json = MonoSingleton<Core.Data.AppResources>.Instance.ResourceManager.Evaluate<string>(Key);
			// Missing or empty JSON yields null rather than an empty holder, so callers must check
			// the result.
			if(string.IsNullOrEmpty(json))
				return null;

			return Serialization.Serializer.DeSerializeFromString<HumanStatsHolder>(json);
		}

		public StatsPattern GetPatternForRarity(HumanCharacteristic.Rarity rarity, int userLevel)
		{
			// Kept when no band contains userLevel: a default band covering levels 0 to
			// StatsByUserLevel.MaxUserLevel, with default StatsData for each rarity.
			var targetPair = new StatsByUserLevel();

			foreach (var pair in statsByLevel)
			{
				// Both borders are inclusive, and the first matching band in list order wins, so
				// overlapping bands resolve to the earlier one.
				if (pair.bottomUserLevelBorder <= userLevel && pair.topUserLevelBorder >= userLevel)
				{
					targetPair = pair;
					break;
				}
			}

			var statsPattern = new StatsPattern();

			StatsData dataByRarity = null;

			switch (rarity)
			{
				case HumanCharacteristic.Rarity.Ordinary:
					dataByRarity = targetPair.ordinaryData;
					break;
				case HumanCharacteristic.Rarity.Rare:
					dataByRarity = targetPair.rareData;
					break;
				case HumanCharacteristic.Rarity.Unique:
					dataByRarity = targetPair.uniqueData;
					break;
			}

			// Example: borders 10 and 20 with a random factor of 0.3 give Lerp 13, so 13 points
			// are handed out below.
			var targetSum = Mathf.RoundToInt(Mathf.Lerp(dataByRarity.bottomStatsSumBorder, dataByRarity.topStatsSumBorder, Random.Range(0.0f, 1.0f)));
			
			//choose pattern
			var list = dataByRarity.patterns;
			// With no patterns, the fresh statsPattern (25 on each stat) is the only choice; its
			// values are copied into the pairs before being overwritten at the end.
			if (list == null || list.Count == 0)
				list = new List<StatsPattern> { statsPattern };
			// Unity's integer Range excludes the upper bound, so the index is always inside the
			// list.
			var index = Random.Range(0, list.Count);
			var resultPattern = list[index];
			
			//normalize
			var patternStatsPair = new[]
			{
				new ValueTypesPair<int, float>(0, resultPattern.strengthPercent),
				new ValueTypesPair<int, float>(0, resultPattern.speedPercent),
				new ValueTypesPair<int, float>(0, resultPattern.intelligencePercent),
				new ValueTypesPair<int, float>(0, resultPattern.charismaPercent)
			};

			// Each handed-out point uses up percentStep of its stat's weight; a target of 0 skips
			// the loop and every stat ends at 0.
			var percentStep = (100.0f / targetSum);
			while (targetSum > 0)
			{
				targetSum --;

				// ValueTypesPair is a class, so maxPair refers to the array element itself and the
				// increments below change it in place.
				var maxPair = patternStatsPair[0];
				
				for (var i = 1; i < patternStatsPair.Length; ++i)
				{
					if (patternStatsPair[i].Value > maxPair.Value)
					{
						maxPair = patternStatsPair[i];
						continue;
					}
					// Near-equal weights are settled by a coin flip, so tied stats don't always go
					// to the earlier one.
					if (Mathf.Abs(patternStatsPair[i].Value - maxPair.Value) < 0.0001f)
					{
						if (Random.value > 0.5f)
						{				
							maxPair = patternStatsPair[i];							
						}
					}
				}			
				
				// Example: 4 points with weights 50/25/25/0 give a step of 25; strength takes the
				// first point and drops to 25, then the three tied 25s get one point each, ending
				// at 2/1/1/0.
				maxPair.Key ++;
				maxPair.Value -= percentStep;
			}
			
			// The output fields hold point counts summing to the drawn total, not percentages.
			statsPattern.strengthPercent = patternStatsPair[0].Key;
			statsPattern.speedPercent = patternStatsPair[1].Key;
			statsPattern.intelligencePercent = patternStatsPair[2].Key;
			statsPattern.charismaPercent = patternStatsPair[3].Key;

			return statsPattern;
		}

		private class ValueTypesPair<T, TT>
			where T : struct
			where TT : struct
		{
			public ValueTypesPair()
			{}
		
			public ValueTypesPair(T key, TT value)
			{
				Key = key;
				Value = value;
			}
		
			public T Key { get; set; }
			
			public TT Value { get; set; }
		}
	}
}
