using System.Collections.Generic;

/// <summary>
/// Market demand settings. ForceDistributedValues[i] gives the shares (strain name to share) at
/// level i + 1; DemandQuantityDistribution gives how many items a customer asks for (1 to 5).
/// </summary>
public class DemandEconomyStaticData
{
    public List<Dictionary<string, int>> ForceDistributedValues;
    public int DailyDemandMaxFluctuation;
    public int MaxNumberInDemandGroup;
    public DistributionTable<int> DemandQuantityDistribution;
}
