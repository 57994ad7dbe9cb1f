/// <summary>
/// The kinds that describe a human: its role in the city, how known it is, its gender, its rarity
/// and which skins it may wear.
/// </summary>
public static class HumanCharacteristic
{
	public enum Post
	{
		None,
		Customer,
		Staff,
		Crew,
		Recon,
		Owner,
		Local,
		Policeman,
		GangMember,
		Patient,
		Prisoner,
		RadioWorker
	}

	public enum Recognition
	{
		Common,
		Celebrity,
		RadioDJ,
		ReconEnemy
	}

	public enum Gender
	{
		Male,
		Female
	}

	public enum Rarity
	{
		Ordinary,
		Rare,
		Unique
	}

	public enum SkinAssignment
	{
		Citizen,
		Celebrity
	}
}
