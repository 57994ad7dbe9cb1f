/*
 * Selection messages for employees, items, strains and billboards. Each carries only a settable
 * string id set by its constructor, so handlers tell the selected kind apart by the message type.
 */
using Core.Messaging;

public class SelectEmployeeMessage : MessageBase
{
	public SelectEmployeeMessage(string id)
	{
		Id = id;
	}

	public string Id { get; set; }
}

public class SelectItemMessage : MessageBase
{
	public SelectItemMessage(string id)
	{
		Id = id;
	}

	public string Id { get; set; }
}
public class SelectStrainMessage : MessageBase
{
	public SelectStrainMessage(string id)
	{
		Id = id;
	}

	public string Id { get; set; }
}

public class SelectBillboardMessage : MessageBase
{
	public SelectBillboardMessage(string id)
	{
		Id = id;
	}
	
	public string Id { get; set; }
}
