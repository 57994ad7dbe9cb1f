/*
 * Message carrying a celebrity id and a read-only Founded flag.
 */
using Core.Messaging;

public class SelectCelebrityMessage : MessageBase
{
	public SelectCelebrityMessage(string id, bool founded )
	{
		Id = id;
		Founded = founded;
	}

	public string Id { get; set; }
	public bool Founded { get; private set; }
}
