/*
 * Builds recon log text from configured phrase lists. Each getter finds the entry matching an
 * event type or numeric range, picks one template at random and fills its {0} slot. Item names and
 * currency amounts are wrapped in a color tag before formatting. Regular phrases skip ones already
 * used, based on a history list the caller passes in. HitRegularReconInfos chooses between the
 * common and rare phrase kinds by weighted draw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pairs a regular phrase kind with the weight HitRegularReconInfos gives it.
/// </summary>
public class RegularInfosPrhaseData
{
	public RegularInfosType Type;

	public float Prob;

	public override string ToString()
	{
		return string.Format("[{0}-{1}]", Type, Prob);
	}
}

public class ReconInfoData
{
	public class FindingItems
	{
		public FindingItemTypes Type;

		public List<string> Infos;
	}

	public class MeetStrangerItem
	{
		public MeetEventTypes Type;

		public List<string> Infos;
	}

	public class SoftCurrencyItem
	{
		public int From;

		public int To;

		public List<string> Infos;
	}

	public class SpentTimeItem
	{
		public int From;

		public int To;

		public List<string> Infos;
	}

	public List<FindingItems> FindingItemsInfos;

	public List<MeetStrangerItem> MeetCopInfos;

	public List<MeetStrangerItem> MeetGangInfos;

	public List<SoftCurrencyItem> SoftCurrencyInfos;

	public List<SpentTimeItem> SpentTimeInfos;

	public List<string> InventoryFullInfos;

	public List<string> StartReconInfos;

	public List<string> EndReconInfos;

	public List<string> RegularPrhaseCommon;

	public List<string> RegularPrhaseRare;

	public List<RegularInfosPrhaseData> RegularReconPhrasesData;

	public string GetItemInfo(FindingItemTypes type, string itemName, int amount)
	{
		// Find yields null when no entry has this type, so every FindingItemTypes value passed
		// here needs a configured entry.
		FindingItems findingItems = FindingItemsInfos.Find((FindingItems i) => i.Type == type);
		string random = GetRandom(findingItems.Infos);
		// Counts above one are prefixed, so amount 3 with "Seed" shows "3 Seed", while an amount
		// of one shows the name alone.
		if (amount > 1)
		{
			itemName = string.Format("{0} {1}", amount, itemName);
		}
		string itemLabel = $"<color=#0079BAFF> {itemName} </color>";
		string text = string.Format(random, itemLabel);
		return text;
	}

	public string GetMeetCopInfo(MeetEventTypes type)
	{
		return GetRandom((MeetCopInfos.Find((MeetStrangerItem i) => i.Type == type)).Infos);
	}

	public string GetMeetGangInfo(MeetEventTypes type)
	{
		return GetRandom((MeetGangInfos.Find((MeetStrangerItem i) => i.Type == type)).Infos);
	}

	public string GetSoftCurrencyInfo(int amount)
	{
		// Ranges here are half-open, so with entries [0,50) and [50,100) an amount of 50 picks the
		// second.
		SoftCurrencyItem softCurrencyItem = SoftCurrencyInfos.Find((SoftCurrencyItem i) => amount >= i.From && amount < i.To);
		string random = GetRandom(softCurrencyItem.Infos);
		string amountText = $"{ReconStaticData.DollarSign}{amount}";
		string amountLabel = $"<color=#0079BAFF> {amountText} </color>";
		string text = string.Format(random, amountLabel);
		return text;
	}

	public string GetSpendTimeInfo(int minutes)
	{
		SpentTimeItem spentTimeItem = SpentTimeInfos.Find((SpentTimeItem i) => minutes >= i.From && minutes < i.To);
		string random = GetRandom(spentTimeItem.Infos);
		return string.Format(random, minutes);
	}

	public string GetRegularReconInfo(List<string> usedPhrase, RegularInfosType type)
	{
		if (type == RegularInfosType.CommonPhrase)
		{
			return GetRegularCommonPhrase(usedPhrase);
		}
		return GetRegularRarePhrase(usedPhrase);
	}

	public string GetRegularCommonPhrase(List<string> usedPhrase)
	{
		string result = GetPhraseFromUsedList(usedPhrase, RegularPrhaseCommon);
		return result;
	}

	public string GetRegularRarePhrase(List<string> usedPhrase)
	{
		string result = GetPhraseFromUsedList(usedPhrase, RegularPrhaseRare);
		return result;
	}

	/// <summary>
	/// Slots are added in list order so that the index Hit returns maps back to the same entry's
	/// Type.
	/// </summary>
	public RegularInfosType HitRegularReconInfos()
	{
		DistributionTable distributionTable = new DistributionTable();
		for (int i = 0; i < RegularReconPhrasesData.Count; i++)
		{
			distributionTable.AddSlot(RegularReconPhrasesData[i].Prob);
		}
		int index = distributionTable.Hit();
		return RegularReconPhrasesData[index].Type;
	}

	/// <summary>
	/// Removes one copy of each previously used phrase from a working copy and draws from what is
	/// left, or from the full list once every phrase has been used. If the result equals the most
	/// recently used phrase, it draws once more from the full list, which makes a back-to-back
	/// repeat less likely but still possible.
	/// </summary>
	private string GetPhraseFromUsedList(List<string> usedPhrase, List<string> regularPhrases)
	{
		string text = string.Empty;
		// Working on a copy keeps the configured list unchanged between calls.
		List<string> list = new List<string>(regularPhrases);
		for (int i = 0; i < usedPhrase.Count; i++)
		{
			string usedRegularPhrase = list.FirstOrDefault((string ph) => ph.Equals(usedPhrase[i]));
			if (usedRegularPhrase != null)
			{
				list.Remove(usedRegularPhrase);
			}
		}
		if (list.Count > 0)
		{
			text = GetRandom(list);
		}
		else
		{
			text = GetRandom(regularPhrases);
		}
		if (usedPhrase != null && usedPhrase.Count > 0 && text.Equals(usedPhrase.Last()))
		{
			text = GetRandom(regularPhrases);
		}
		return text;
	}

	public string GetInventoryFullInfo(List<string> usedPhrase)
	{
		string result = GetPhraseFromUsedList(usedPhrase, InventoryFullInfos);
		return result;
	}

	public bool IsPhraseIsCommon(string phrase)
	{
		return RegularPrhaseCommon.Any((string ph) => ph.Equals(phrase));
	}

	public bool IsPhraseIsRare(string phrase)
	{
		return RegularPrhaseRare.Any((string ph) => ph.Equals(phrase));
	}

	public string GetReconStartInfo()
	{
		return GetRandom(StartReconInfos);
	}

	public string GetReconEndInfo()
	{
		return GetRandom(EndReconInfos);
	}

	private string GetRandom(List<string> items)
	{
		// The int overload of Random.Range excludes the upper bound, giving an index from 0 to
		// Count-1. An empty list gives index 0, and the indexer then throws.
		int index = Random.Range(0, items.Count);
		return items[index];
	}
}
