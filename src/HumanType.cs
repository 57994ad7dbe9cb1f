using System;

/// <summary>
/// What a human is: its id (the full name for generated citizens), kind, base stats (0..10) and
/// look. Static data, saved state and the generator all produce these.
/// </summary>
[Serializable]
public class HumanType
{
	public string Id;
	public HumanCharacteristic.Recognition Recognition;
	public HumanCharacteristic.Gender Gender;
	public HumanCharacteristic.Rarity Rarity;
	public int Strength;
	public int Speed;
	public int Intelligence;
	public int Charisma;
	public bool IsGenerated;
	public HumanViewType View;
}
