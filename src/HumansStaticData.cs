using System;
using System.Collections.Generic;

/// <summary>
/// Static data of the city's people: fixed human types and preset humans, how many citizens are
/// generated and spawned, their life points, spawn timing and walking speed, and the celebrity
/// spawn intervals (seconds, by the number of celebrities about: 0, 1, 2, 3 or more).
/// </summary>
[Serializable]
public class HumansStaticData
{
	public List<HumanType> Humans = new List<HumanType>();
	public List<HumanState> PresetHumans = new List<HumanState>();

	public int GeneratedCitizensCount;
	public int CitizenPoint;
	public int CelebrityPoint;
	public int[] CelebritySpawnTimes = new int[4];
	public int SpawnedCelebrityMaxCount;

	public float CitizenSpanDelay;
	public float GroupCitizenSpanDelayMin;
	public float GroupCitizenSpanDelayMax;
	public float MinSpead;
	public float MaxSpeed;
}
