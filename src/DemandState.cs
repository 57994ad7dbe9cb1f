/*
 * Holds market demand entries, each with strain type, share and weekly flag.
 */
using System.Collections.Generic;

public class DemandsState
{
    public List<MarketDemandState> Demands;
}

public class MarketDemandState
{
    public string PlantStrainType;
    public int MarketShare;
    public bool ActiveThisWeek;
}
