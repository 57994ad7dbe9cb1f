/// <summary>
/// Kinds of recon, with None as the default value.
/// </summary>
public enum ReconTypes
{
	None,
	Exploring,
	Intimidate
}
