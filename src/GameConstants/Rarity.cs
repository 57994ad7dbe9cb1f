namespace GameConstants
{
    /// <summary>
    /// Ordered from lowest to highest; item lists sort by this value with Common first.
    /// </summary>
    public enum Rarity
    {
        Common,
        Rare,
        Epic,
        Special
    }
}
