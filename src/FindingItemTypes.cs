/// <summary>
/// Kinds of thing a finding can yield; None is zero.
/// </summary>
public enum FindingItemTypes
{
	None,
	InterriorItem,
	ItemInHand,
	Outfit,
	UnlockedSeeds
}
