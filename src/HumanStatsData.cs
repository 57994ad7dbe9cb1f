/*
 * Serializable holder for a human's rarity, recognition, post, four integer stats and a demand
 * name with quantity; the default constructor yields Ordinary, Common and None with zero stats and
 * an empty demand.
 */
using System;

[Serializable]
public class HumanStatsData {
	public HumanCharacteristic.Rarity rarity;
	public HumanCharacteristic.Recognition recongnition;
	public HumanCharacteristic.Post post;

	public int strength;
	public int speed;
	public int intelligence;
	public int charisma;

	public string demand;
	public int demandQuantity;

	public HumanStatsData() {
		rarity = HumanCharacteristic.Rarity.Ordinary;
		recongnition = HumanCharacteristic.Recognition.Common;
		post = HumanCharacteristic.Post.None;

		strength = 0;
		speed = 0;
		intelligence = 0;
		charisma = 0;

		demandQuantity = 0;
		demand = string.Empty;
	}

	/// <summary>
	/// Copies every field; all are value types or strings, so the copy never shares mutable state
	/// with other. Throws NullReferenceException when other is null.
	/// </summary>
	public HumanStatsData( HumanStatsData other ) {
		rarity		= other.rarity;
		recongnition= other.recongnition;
		post		= other.post;

		strength	= other.strength;
		speed		= other.speed;
		intelligence= other.intelligence;
		charisma	= other.charisma;

		demand			= other.demand;
		demandQuantity	= other.demandQuantity;
	}
}
