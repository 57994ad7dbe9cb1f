/*
 * Holds recon tuning data: probability tables, per-stat range tables, drop ranges, timings and
 * phrase data. Each stat lookup scans its table for the first entry whose inclusive From..To range
 * contains the value. The lookups differ on a miss: the meeting outcome lookup throws, update time
 * and currency bonus log an error and fall back to the first entry, and the extra cooldown returns
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReconStaticData
{
	public class ExploringEventItem
	{
		public ReconEventTypes Type;

		public float Prob;

		public override string ToString()
		{
			// Prints Prob followed by a percent sign exactly as stored, so a Prob of 25 prints as
			// "Type: 25%".
			return string.Format("{0}: {1}%", Type.ToString(), Prob);
		}
	}

	public class EventInfoItem
	{
		public ReconEventTypes Type;

		public List<string> Formats;

		public override string ToString()
		{
			return Type.ToString();
		}
	}

	public class FindingPropItem
	{
		public FindingItemTypes Type;

		public float Prob;

		public override string ToString()
		{
			return string.Format("{0}: {1}%", Type.ToString(), Prob);
		}
	}

	public class FindingPropRarityItem
	{
		public GameConstants.Rarity Rarity;

		public float Prob;

		public override string ToString()
		{
			return string.Format("{0}: {1}%", Rarity.ToString(), Prob);
		}
	}

	public class MeetPosOutcomeItem
	{
		public int From;

		public int To;

		public float Probability;

		public override string ToString()
		{
			return string.Format("[{0},{1}]: {2}", From, To, Probability);
		}
	}

	public class FrequencyOfEventsStatsItem
	{
		public int From;

		public int To;

		public float Frequency;

		public override string ToString()
		{
			return string.Format("[{0},{1}]: {2}", From, To, Frequency);
		}
	}

	public class GetSoftCurencyStatsItem
	{
		public int From;

		public int To;

		public float AddProbability;

		public override string ToString()
		{
			return string.Format("[{0},{1}]: {2}", From, To, AddProbability);
		}
	}

	/// <summary>
	/// Holds currency drop bounds per level, using the level directly as a list index, so level 0
	/// reads the first item.
	/// </summary>
	public class SoftCurencyDropRangeData
	{
		public class ItemData
		{
			public int Min;

			public int Max;

			public override string ToString()
			{
				return string.Format("[{0}-{1}]", Min, Max);
			}
		}

		public List<ItemData> Items;

		public ItemData GetCurrencyRange(int level)
		{
			// A level outside 0..Count-1 makes the indexer throw.
			return Items[level];
		}
	}

	/// <summary>
	/// Uses the same per-level indexing as the currency drop ranges, but for seed amounts.
	/// </summary>
	public class SeedDropRangeData
	{
		public class SeedData
		{
			public int Min;

			public int Max;

			public override string ToString()
			{
				return string.Format("[{0}-{1}]", Min, Max);
			}
		}

		public List<SeedData> Seeds;

		public SeedData GetSeedRange(int level)
		{
			return Seeds[level];
		}
	}

	public class ReconHumans
	{
		public string PolicemanSuit;

		public HumanType PolicemanType;

		public HumanState PolicemanState;

		public string GangmemberSuit;

		public HumanType GangmemberType;

		public HumanState GangmemberState;
	}

	public class MeetingData
	{
		public Vector3 MeetingPositionOffset = new Vector3(0.7f, 0f, 0.7f);

		public int RegularChaseDuration = 10;

		public int MeetingDecisionTime = 60;

		public int MeetingFightTime = 3;
	}

	public class RedemptionData
	{
		public Dictionary<int, int> Prices;
	}

	public class ReconEventCooldownData
	{
		public ReconEventTypes Event;

		public int Cooldown;

		public override string ToString()
		{
			return string.Format("Event {0} - cooldown {1}", Event, Cooldown);
		}
	}

	public class ReconAdditionalCooldownDataByStats
	{
		public int From;

		public int To;

		public int AddCooldown;

		public override string ToString()
		{
			return string.Format("[{0},{1}]: {2}", From, To, AddCooldown);
		}
	}

	/// <summary>
	/// ReconInfoData builds this same tag layout inline when it colors item names and currency
	/// amounts.
	/// </summary>
	public const string ItemColorFormat = "<color=#0079BAFF> {0} </color>";

	public const string DollarSign = "$";

	public List<ExploringEventItem> ExploringEventsProbs;

	public List<ExploringEventItem> IntimidateEventsProbs;

	public List<ExploringEventItem> ExploringEventsProbsWithCooldown;

	public List<ExploringEventItem> IntimidateEventsProbsWithCooldown;

	public List<MeetPosOutcomeItem> MeetingPosOutcomeStats;

	public List<FrequencyOfEventsStatsItem> FrequencyOfEventsStats;

	public List<GetSoftCurencyStatsItem> GetSoftCurencyStats;

	public List<FindingPropItem> FindingItemsProbsExploring;

	public List<FindingPropItem> FindingItemsProbsIntimidate;

	public List<FindingPropRarityItem> FindingRarityItemsExploring;

	public List<FindingPropRarityItem> FindingRarityItemsIntimidate;

	public List<int> InventoryCapacityData;

	public List<ReconEventCooldownData> ReconEventCooldownDataExploring;

	public List<ReconEventCooldownData> ReconEventCooldownDataIntimidate;

	public List<ReconAdditionalCooldownDataByStats> AdditionalCooldownDataBySpeedStats;

	public SoftCurencyDropRangeData SoftCurencyDropRange;

	public SeedDropRangeData SeedDropRange;

	public ReconHumans Humans;

	public MeetingData Meeting;

	public RedemptionData Redemption;

	public ReconInfoData InfoData;

	public int ReconMaxDuration = 172800;

	public int BaseBagCapacity = 10;

	public int JailExitTime = 86400;

	public int HuspitalExitTime = 86400;

	public int ExploringCooldownTimeForMeeting = 300;

	public int IntimidateCooldownTimeForMeeting = 180;

	public float GetPositiveCopsOutcomProbability(int intelligence)
	{
		for (int i = 0; i < MeetingPosOutcomeStats.Count; i++)
		{
			// Bounds are inclusive at both ends, unlike the half-open ranges in ReconInfoData, so
			// with entries [0,10] and [10,20] a value of 10 matches the first.
			if (intelligence >= MeetingPosOutcomeStats[i].From && intelligence <= MeetingPosOutcomeStats[i].To)
			{
				return MeetingPosOutcomeStats[i].Probability;
			}
		}
		// When no entry covers the intelligence value, the lookup ends with an exception instead
		// of a default.
		throw new IndexOutOfRangeException();
	}

	public float GetPositiveGangOutcomProbability(int intelligence)
	{
		// Gang meetings read the same table as cop meetings, so both get the same probability for
		// a given intelligence.
		return GetPositiveCopsOutcomProbability(intelligence);
	}

	public int GetUpdateTime(int speed)
	{
		for (int i = 0; i < FrequencyOfEventsStats.Count; i++)
		{
			if (speed >= FrequencyOfEventsStats[i].From && speed <= FrequencyOfEventsStats[i].To)
			{
				// The float frequency is truncated, so 2.9 becomes 2.
				return (int)FrequencyOfEventsStats[i].Frequency;
			}
		}
		// When no range matches, an error is logged and the first entry is used. An empty table
		// makes First throw.
		Debug.LogError("Unhandled speed: " + speed);
		return (int)FrequencyOfEventsStats.First().Frequency;
	}

	public float SoftCurrencyProbabilityBonus(int charisma)
	{
		for (int i = 0; i < GetSoftCurencyStats.Count; i++)
		{
			if (charisma >= GetSoftCurencyStats[i].From && charisma <= GetSoftCurencyStats[i].To)
			{
				return GetSoftCurencyStats[i].AddProbability;
			}
		}
		Debug.LogError("Unhandled charisma: " + charisma);
		// Uses the same fallback as the update time lookup: it logs, then returns the first
		// entry's bonus.
		return GetSoftCurencyStats.First().AddProbability;
	}

	public int GetAdditionalCooldown(int speed)
	{
		for (int i = 0; i < AdditionalCooldownDataBySpeedStats.Count; i++)
		{
			if (speed >= AdditionalCooldownDataBySpeedStats[i].From && speed <= AdditionalCooldownDataBySpeedStats[i].To)
			{
				return AdditionalCooldownDataBySpeedStats[i].AddCooldown;
			}
		}
		// Speeds with no matching range add no cooldown and log nothing.
		return 0;
	}
}
