/// <summary>
/// Meet event kinds: met, positive or negative outcome, runaway, went to building.
/// </summary>
public enum MeetEventTypes
{
	Met,
	PositiveOutcome,
	Runaway,
	NegativeOutcome,
	WentToBuilding
}
