/// <summary>
/// Four pickup kinds, numbered 0 to 3 in the listed order.
/// </summary>
public enum ePickupType
{
    XP,
    Seed,
    Harvest,
    Coins
}
