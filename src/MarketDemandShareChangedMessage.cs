/*
 * Message carrying a market demand and the change in its share.
 */
using Core.Messaging;

public class MarketDemandShareChangedMessage : MessageBase
{
    public IMarketDemand MarketDemand;
    public float MarketShareDelta;
}
