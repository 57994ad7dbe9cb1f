/*
 * Holds the list of market demands and raises an event with the update type; UpdateDemand takes
 * one demand user.
 */
using System;
using System.Collections.Generic.Extensions;

public interface IDemandController
{
    event Action<MarketDemandUpdateType> MarketDemandsUpdated;

    IReadonlyList<IMarketDemand> MarketDemands { get; }

    void UpdateDemand(IDemandUser demandUser);
}
