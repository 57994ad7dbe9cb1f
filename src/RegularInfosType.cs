/// <summary>
/// Kinds of regular info phrase, with None as the default value.
/// </summary>
public enum RegularInfosType
{
	None,
	CommonPhrase,
	RarePhrase
}
