/*
 * A strain's market share, as an int property that names its owner.
 */
using PlantsModels;

public interface IMarketDemand
{
    IReadOnlyProperty<int, IMarketDemand> MarketShare { get; }
    PlantStrain Strain { get; }
}
