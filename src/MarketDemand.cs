/*
 * Holds one strain's market share as an observable integer and announces each change on the global
 * message bus as a delta.
 */
using Core.Messaging;
using DependecyInjection;
using PlantsModels;

public class MarketDemand : IDeInitializable, IController<MarketDemandState>, IMarketDemand, IStateOwner<MarketDemandState>
{
    private readonly IntProperty<IMarketDemand> _marketShare;

    public MarketDemand()
    {
        _marketShare = new IntProperty<IMarketDemand>(this);
    }

    public IReadOnlyProperty<int, IMarketDemand> MarketShare => _marketShare;

    public PlantStrain Strain
    {
        get; private set; 
    }

    public void Init(PlantStrain strain, int marketShare)
    {
        Strain = strain;
        _marketShare.Set(marketShare, false);
        // A new demand reports its whole share as the delta, as if rising from zero.
        PostMessage(marketShare);
    }
    
    #region IController
    /// <summary>
    /// Looks the strain up by its saved name and sets the share without posting any message.
    /// </summary>
    public void Init(MarketDemandState state)
    {
        IPlantingController pController = DependencyResolver<IPlantingController>.Resolve();
        Strain = pController.GetStrain(state.PlantStrainType);
        _marketShare.Set(state.MarketShare, false);
    }

    public void DeInit()
    {
    }
    
    public MarketDemandState GetState()
    {
        return new MarketDemandState()
        {
            PlantStrainType = Strain?.StrainName,
            MarketShare = _marketShare.Value
        };
    }
    #endregion
    
    public void SetMarketShare(int share, bool weeklyChanges)
    {
        int starShare = _marketShare.Value;
        _marketShare.Set(share, false);
        // Posts the new share minus the old one; example: setting 30 to 25 posts -5.
        PostMessage(share - starShare);
    }

    private void PostMessage(float deltaShare)
    {
        Messaging.GlobalMessageBus.Post(this, new MarketDemandShareChangedMessage()
        {
            MarketDemand = this,
            MarketShareDelta = deltaShare
        });
    }
}
