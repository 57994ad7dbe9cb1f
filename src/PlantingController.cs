/*
 * Holds the player's plant strains and seed stock. Init turns each static strain type into a
 * PlantStrain with points from the points coefficients and sorts the strains. It then rebuilds
 * seed stacks from the saved name-to-count map and binds to the experience level so strains unlock
 * as the level changes. Seeds are bought through the wallet and added to an existing stack or a
 * new one. A stack leaves the observable Seeds collection as soon as its count reaches zero.
 * GetState writes the stacks back as a map from strain name to count, and DeInit detaches the
 * level listener.
 */
using System.Collections.Generic;
using DependecyInjection;
using Core.Messaging;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Generic.Extensions;
using PlantsModels;
using PurchaseSystem;

public class PlantingController : IDeInitializable, IPlantingController, IStateOwner<UserPlantingState>, IController<UserPlantingState, PlantsStaticData>
{
    private PlantsStaticData _staticData;
    public System.Collections.ObjectModel.Extensions.IObservableReadonlyCollection<PlantsModels.PlantSeed> Seeds 
    {
        get { return _seeds; }
    }
    public IReadonlyList<PlantsModels.PlantStrain> Strains { get { return _strains; } }

    public List<PlantsModels.PlantStrainType> StrainsType
    {
        get { return _staticData.Strains; }
    }
    
    public Dictionary<GameConstants.Plant.GrowthStates, float> PlantGrowPeriods
    {
        get { return _staticData.PlantGrowPeriods;}
    }
    
    public Dictionary<GameConstants.Plant.GrowthStates, float> PlantWateringPeriods
    {
        get { return _staticData.PlantWateringPeriods; }
    }

    private readonly ObservableCollection<PlantsModels.PlantSeed> _seeds = new ObservableCollection<PlantsModels.PlantSeed>();
    private readonly EList<PlantsModels.PlantStrain> _strains = new EList<PlantsModels.PlantStrain>();

    public void Init(UserPlantingState state, PlantsStaticData staticData)
    {
        _staticData = staticData;
        // Missing coefficients are replaced by a default object, written back into the static data
        // so later readers see it too.
        _staticData.PointsCoefficients = _staticData.PointsCoefficients ?? new PlantsPointsData();

        _strains.Clear();
        foreach (var strain in staticData.Strains)
        {
            var points = _staticData.PointsCoefficients.CalculatePoints(strain);
            // The subtitle is stored on the static strain type itself before the PlantStrain is
            // created from it.
            strain.SubTitle = _staticData.GenerateSubTitle(strain);
            var plant = PlantStrain.Create(strain, points);
            _strains.Add(plant);
        }

        // Orders by rarity, then unlock level, then seed price, all ascending.
        _strains.Sort((l, r) =>
        {
            var cmp = ((int) l.Rarity).CompareTo((int) r.Rarity);
            if (cmp != 0)
            {
                return cmp;
            }

            cmp = l.UnlockLevel.CompareTo(r.UnlockLevel);
            if (cmp != 0)
            {
                return cmp;
            }

            cmp = l.SeedPrice.CompareTo(r.SeedPrice);
            return cmp;
        });

        _seeds.Clear();
        foreach (var seed in state.Seeds)
        {
            // A saved name with no matching strain makes GetStrain return null, which is passed on
            // as the seed's strain.
            AddSeed(new PlantSeed(GetStrain(seed.Key), seed.Value));
        }

        var expirience = DependencyResolver<IExperienceController>.Resolve();
        expirience.CurrentLevel.Bind(OnLevelChanged);
    }

   
    public void DeInit()
    {
        var expirience = DependencyResolver<IExperienceController>.Resolve();
        expirience.CurrentLevel.Detach(OnLevelChanged);
    }

    public UserPlantingState GetState()
    {
        var state = new UserPlantingState();

        var seeds = new Dictionary<string, int>();
        for (int i = 0; i < _seeds.Count; i++)
        {
            // Two stacks with the same strain name would share one key, and the later count wins.
            seeds[_seeds[i].Strain.StrainName] = _seeds[i].Count.Value;
        }

        state.Seeds = seeds;
        return state;
    }

    public PlantsModels.PlantStrain GetStrain(string strainName)
    {
        for (int i = 0; i < _strains.Count; i++)
        {
            PlantsModels.PlantStrain plantStrain = _strains[i];
            if (plantStrain.StrainName == strainName)
            {
                return plantStrain;
            }
        }

        // Linear search by name; returns null when no strain matches.
        return null;
    }

    public PlantSeed GetSeed(string strainName)
    {
        return _seeds.Find(ps => ps.Strain.StrainName == strainName);
    }

    public PlantSeed GetSeed(PlantsModels.PlantStrain strain)
    {
        return _seeds.Find(ps => ps.Strain == strain);
    }

    public PlantsModels.PlantSeed BuySeed(PlantsModels.PlantStrain strain, int count)
    {
        var wallet = DependencyResolver<IWallet>.Resolve();
        // When the wallet refuses, nothing is added, and the existing stack or null is returned.
        if (!wallet.BuyAndHandleErrors(strain, count))
        {
            return GetSeed(strain);
        }

        var seed = AddSeed(strain, count);

        // The message is posted only after the stock has grown, and it carries the bought count
        // rather than the new total.
        Messaging.GlobalMessageBus.Post(this, new SeedsBuyMessage(seed, count));

        return seed;
    }

    public PlantSeed AddSeed(PlantsModels.PlantStrain strain, int count)
    {
        var seed = GetSeed(strain);
        if (seed != null)
        {
            seed.Add(count);
        }
        else
        {
            seed = new PlantSeed(strain, count);
            AddSeed(seed);
        }

        return seed;
    }

    public bool RemoveSeed(PlantsModels.PlantStrain strain, int count)
    {
        var seed = GetSeed(strain);
        if (seed == null)
        {
            // Only a missing stack throws. Otherwise the count goes to PlantSeed.Remove, and a
            // stack that reaches zero is removed from Seeds by OnSeedCountChanged.
            throw new System.InvalidOperationException("Cannot remove seed, no available items to remove! Name = " + strain.StrainName);
        }

        seed.Remove(count);

        return true;
    }

    public bool RemoveSeed(string strainName, int count)
    {
        var seed = GetSeed(strainName);
        if (seed == null)
        {
            throw new System.InvalidOperationException("Cannot remove seed, no available items to remove! Name = " + strainName);
        }

        seed.Remove(count);

        return true;
    }

    /// <summary>
    /// Income is the price at demand 3 spread over three units, and expenses are the seed price
    /// divided by Successful. A strain priced 90 at demand 3, with SeedPrice 10 and Successful 2,
    /// gives 30 - 5 = 25.
    /// </summary>
    public int GetAverageProfitForStrain(PlantStrain strain)
    {
        const int maxDemand = 3;
        var averageIncome = strain.GetPriceForDemand(maxDemand) / maxDemand;
        var averageExpenses = (int)((float)strain.SeedPrice / strain.Successful);
        var averageProfit = averageIncome - averageExpenses;
        
        return (int)averageProfit;
    }


    private void AddSeed(PlantsModels.PlantSeed seed)
    {
        // Each stack is watched so that a count of zero removes it; the private RemoveSeed undoes
        // this subscription.
        seed.Count.SChanged += OnSeedCountChanged;
        _seeds.Add(seed);
    }
    
    private void RemoveSeed(PlantsModels.PlantSeed seed)
    {
        seed.Count.SChanged -= OnSeedCountChanged;
        _seeds.Remove(seed);
    }

    private void OnSeedCountChanged(PlantsModels.PlantSeed seed)
    {
        if (seed.Count.Value == 0)
        {
            RemoveSeed(seed);
        }
    }

    /// <summary>
    /// Every strain is offered the new level, and TryUnlock decides for each one whether it
    /// unlocks.
    /// </summary>
    private void OnLevelChanged(int level)
    {
        foreach (var strain in _strains)
        {
            strain.TryUnlock(level);
        }
    }
}
