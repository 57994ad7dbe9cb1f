/*
 * Message carrying a removable object and whether it is now selected.
 */
using Core.Messaging;

public class SelectRamovableObjectMessage : MessageBase
{
	public SelectRamovableObjectMessage(IRemovableObject cleaner,bool selected)
	{
	    Cleaner = cleaner;
	    Selected = selected;
	}

	public IRemovableObject Cleaner { get; set; }
    public bool Selected { get; set; }
}
