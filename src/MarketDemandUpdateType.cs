/// <summary>
/// Update kinds: none, daily, weekly, or a new strain unlocked.
/// </summary>
public enum MarketDemandUpdateType
{
    None,
    Daily,
    Weekly,
    NewStrainUnlocked
}
