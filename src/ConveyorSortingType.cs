/// <summary>
/// The conveyor sorting modes that the sorting window sets and the sorting button shows.
/// </summary>
public enum ConveyorSortingType
{
    NoSorting,
    LowDemand,
    HighDemand
}
