/// <summary>
/// Planter event kinds, from idle and planting through watering, growth and harvest.
/// </summary>
public enum PlanterEventType
{
    Idle,
    Planted,
    WateringPeriodStarted,
    WateringPeriodFinished,
    WateringStarted,
    WateringFinished,
    GrowCompleted,
    Harvested,
    HarvestFailed
}
