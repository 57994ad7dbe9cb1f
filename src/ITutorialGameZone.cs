/// <summary>
/// A tutorial game zone that can stand in for the zone it overrides, for the tutorial human named
/// by HumanName.
/// </summary>
public interface ITutorialGameZone
{
	string HumanName { get; set; }

	void OverrideOriginalZone();
	void RestoreOriginalZone();
}
