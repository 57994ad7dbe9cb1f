/// <summary>
/// Outcomes a recon event can have, with None as the default value.
/// </summary>
public enum ReconEventTypes
{
	None,
	NothingHapends,
	MeetTheCop,
	MeetTheGang,
	GetItem,
	GetSoftCurrency
}
