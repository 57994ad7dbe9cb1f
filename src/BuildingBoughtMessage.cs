using Core.Messaging;

/// <summary>
/// Posted by the bought building with its type id, the zone of its game area and the price of its
/// next upgrade.
/// </summary>
public class BuildingBoughtMessage : MessageBase
{
    public BuildingBoughtMessage(string id, string zone, int price)
    {
        Id = id;
        Zone = zone;
        Price = price;
    }

    public string Id { get; set; }
    public string Zone { get; set; }
    public int Price { get; set; }
}
