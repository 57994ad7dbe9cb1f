/*
 * Keeps a bag's soft currency and its slots. Each add call appends a new slot holding either an
 * item type name or a seed stack, without merging repeats of the same item or strain.
 */
using System.Collections.Generic;

public class ReconBagState
{
	public class SlotState
	{
		public SeedState Seed;

		public string ItemTypeName;
	}

	public class SeedState
	{
		public string StrainName;

		public int Amount;
	}

	public int SoftCurrency;

	public List<SlotState> Slots = new List<SlotState>();

	public void AddItem(string itemTypeName)
	{
		SlotState item = new SlotState
		{
			ItemTypeName = itemTypeName
		};
		Slots.Add(item);
	}

	public void AddSeed(string strainName, int amount)
	{
		SeedState seed = new SeedState
		{
			StrainName = strainName,
			Amount = amount
		};
		SlotState item = new SlotState
		{
			Seed = seed
		};
		Slots.Add(item);
	}
}
