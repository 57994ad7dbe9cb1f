namespace GameConstants
{
    /// <summary>
    /// Ordered from lowest to highest; item lists sort by this value with Common first, and
    /// dead-drop cards open Common, then Special, then Rare.
    /// </summary>
    public enum Rarity
    {
        Common,
        Special,
        Rare,
        Epic
    }
}
