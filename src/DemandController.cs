/*
 * Keeps one market demand per plant strain, each holding an integer market share, and changes
 * those shares over game time. Global recalculation groups strains by unlock level and splits 100
 * points among the groups around the player's current level, or takes a per-level preset table
 * from static data instead. It then splits each group's share among that group's strains by their
 * points. Daily recalculation moves random amounts of share between active demands and keeps the
 * total unchanged. A nested distribution mirrors the demand collection and its shares, so each
 * demand user can be pointed at a strain picked from it. Init fills the demands, builds that
 * mirror and subscribes to day, week, level and strain-unlock events, and each of those events
 * recalculates and then updates every demand user.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Linq;
using System.Collections.ObjectModel.Extensions;
using Core.Messaging;
using DependecyInjection;
using PlantsModels;
using UnityEngine;
using Random = System.Random;

public class DemandController : IDeInitializable, IDemandController, IDemandContextFactory,
    IController<DemandsState, DemandEconomyStaticData>, IStateOwner<DemandsState>
{
    #region Internal Classes

    /// <summary>
    /// Strains that share one unlock level, together with the part of the 100 demand points
    /// assigned to the whole group.
    /// </summary>
    private class StrainLevelGroup
    {
        public int UnlockLevel;
        public int CalculatedDemand;
        public readonly List<PlantStrain> Strains = new List<PlantStrain>();

        public StrainLevelGroup()
        {
        }

        /// <summary>
        /// Splits CalculatedDemand among the strains in proportion to their points, truncating each
        /// part. The last strain, which has the fewest points after sorting, gets whatever is left,
        /// so the group total is exact. Example: 20 over points 3, 3, 3 (sum 9) gives 6, 6 and the
        /// remainder 8.
        /// </summary>
        public void DistributeDemand(Dictionary<PlantStrain, int> table)
        {
            // A zero group still writes a 0 entry for each strain, so those strains appear in the
            // distribution and keep a demand record.
            if (CalculatedDemand == 0)
            {
                for (int i = 0; i < Strains.Count; i++)
                {
                    table[Strains[i]] = 0;
                }

                return;
            }

            // Sorts the group's own list in place, highest points first.
            SortByPoints(Strains);
            int sum = SumPoints(Strains);
            int demand = CalculatedDemand;
            for (int i = 0; i < Strains.Count; i++)
            {
                PlantStrain strain = Strains[i];
                if (i == Strains.Count - 1)
                {
                    table[strain] = demand;
                }
                else
                {
                    int d = (int)(strain.Points / (double)sum * CalculatedDemand);
                    table[strain] = d;
                    demand -= d;
                }
            }
            
        }
    }
    
    /// <summary>
    /// Mirrors the market demand collection: _slots and _demandTable hold one entry per demand at
    /// the same index, and each table entry carries that demand's market share. Every add or remove
    /// must change both lists at the same position, or picks map to the wrong demand.
    /// </summary>
    private class DemandDistribution
    {
        private IObservableReadonlyCollection<IMarketDemand> _demands;
        private readonly DistributionTable _demandTable = new DistributionTable();
        private readonly List<DemandSlot> _slots = new List<DemandSlot>();
        
        public DemandDistribution()
        {
        }

        public void Init(IObservableReadonlyCollection<IMarketDemand> demands)
        {
            _demands = demands;
            // Subscribes before the slots are built from the current contents, so only later
            // additions and removals arrive through the handler.
            _demands.CollectionChanged += OnDemandsCollectionChanged;
            _slots.Clear();
            _demandTable.Clear();
            foreach (var demand in demands)
            {
                AddSlot(demand);
            }
        }

        private void OnDemandsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove actions change the slots; other collection actions leave them as
            // they are.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (IMarketDemand newItem in e.NewItems)
                {
                    AddSlot(newItem);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (IMarketDemand oldItem in e.OldItems)
                {
                    RemoveSlot(oldItem);
                }

            }
        }

        private void AddSlot(IMarketDemand demand)
        {
            _demandTable.AddSlot(demand.MarketShare.Value);
            DemandSlot slot = new DemandSlot();
            slot.Init(demand);
            _slots.Add(slot);
            
            // Share changes are pushed into the table entry at this demand's slot index.
            demand.MarketShare.SChanged += OnDemandMarketShareValueChanged;
        }

        private void RemoveSlot(IMarketDemand demand)
        {
            demand.MarketShare.SChanged -= OnDemandMarketShareValueChanged;
            
            //This is very inefficient, but demands collection changes very rarely
            int slotIndex = _slots.FindIndex(ds => ds.TargetDemand == demand);
            // A demand that never got a slot is ignored.
            if (slotIndex < 0)
            {
                return;
            }
            // Removing the same index from both lists keeps them aligned.
            _slots.RemoveAt(slotIndex);
            _demandTable.RemoveSlot(slotIndex);
        }

        private void OnDemandMarketShareValueChanged(IMarketDemand demand)
        {
            //This is very inefficient, but demands share changes rarely
            int slotIndex = _slots.FindIndex(ds => ds.TargetDemand == demand);
            _demandTable.UpdateSlot(slotIndex, demand.MarketShare.Value);
        }

        public void UpdateDemand(Demand demand)
        {
            // Hit returns a slot index from the table, whose entries were added with each demand's
            // market share; the demand user is then pointed at that slot's strain.
            int hit = _demandTable.Hit();
            var slot = _slots[hit];
            demand.Update(slot.TargetDemand.Strain);
        }

        /// <summary>
        /// Pairs a market demand with its own quantity table of five equal entries of 20.
        /// </summary>
        private class DemandSlot
        {
            private readonly DistributionTable quantityTable = new DistributionTable();
            public IMarketDemand TargetDemand { get; private set; }

            public DemandSlot()
            {
                
            }

            public void Init(IMarketDemand targetDemand)
            {
                TargetDemand = targetDemand;
                const int maxHitCount = 5;
                for (int i = 0; i < maxHitCount; i++)
                {
                    quantityTable.AddSlot(20);
                }
            }

            public int GetQuantity()
            {
                // Adds one to the index the table returns, so quantities start at 1 rather than 0.
                return quantityTable.Hit() + 1;
            }
        }
    }

    #endregion
    private readonly DemandDistribution _distribution = new DemandDistribution();
    /// <summary>
    /// The demands this controller owns, exposed read-only through MarketDemands and disposed in
    /// DeInit.
    /// </summary>
    private readonly EObservableCollection<MarketDemand, IMarketDemand> _demands = new EObservableCollection<MarketDemand, IMarketDemand>();
    /// <summary>
    /// Raised after daily or global recalculation, carrying the kind of update that caused it.
    /// </summary>
    public event Action<MarketDemandUpdateType> MarketDemandsUpdated;
    
    private DemandEconomyStaticData _staticData;

    public DemandController()
    {
        // Registers this instance as the demand-context factory as soon as it is constructed,
        // before Init has supplied static data.
        DependencyResolver<IDemandContextFactory>.Register(() => this);
    }

    /// <summary>
    /// Moves random amounts of share between demands whose share is above zero. Each step subtracts
    /// a delta from one random active demand and adds the same delta to another random active
    /// demand, which may be the same one, so the total share is unchanged. With fewer than two
    /// active demands nothing happens and no event is raised.
    /// </summary>
    public void CalculateDailyDemand()
    {
        if (_demands.Count <= 1)
        {
            return;
        }

        //Get only demands that are not 0
        List<int> activeIndices = Enumerable.Where(Enumerable.Select(_demands.AsReadonly(), (md, i) => i),
            i => _demands[i].MarketShare.Value > 0).ToList();
        int index = 0;
        if (activeIndices.Count <= 1)
        {
            return;
        }

        Random random = new Random();
        // Number of transfer steps, from 2 up to the number of active demands inclusive.
        int count = random.Next(2, activeIndices.Count + 1);
        for (int i = 0; i < count; i++)
        {
            // The delta runs from 1 up to DailyDemandMaxFluctuation minus one, because the upper
            // bound of Random.Next is exclusive.
            int demandDelta = random.Next(1, _staticData.DailyDemandMaxFluctuation);
            index = random.Next(0, activeIndices.Count);
            index = activeIndices[index];
            MarketDemand demand = _demands[index];
            // A source with less share than the delta is skipped, so no share goes negative; that
            // step is dropped, not retried.
            if (demand.MarketShare.Value < demandDelta)
            {
                continue;
            }
            // The active list is not rebuilt, so a demand drained to zero here can still be picked
            // in later steps.
            demand.SetMarketShare(demand.MarketShare.Value - demandDelta, false);
            index = random.Next(0, activeIndices.Count);
            index = activeIndices[index];
            demand = _demands[index];
            demand.SetMarketShare(demand.MarketShare.Value + demandDelta, false);
        }
        MarketDemandsUpdated?.Invoke(MarketDemandUpdateType.Daily);

    }

    /// <summary>
    /// Rebuilds every demand's share from the current level and strain list. Strains are grouped
    /// and each group gets its part of 100. A per-level preset is then used when one exists for
    /// this level and names a known strain; otherwise the computed group split is used.
    /// </summary>
    public void CalculateGlobalDemand(MarketDemandUpdateType updateType)
    {
        int currentLevel = DependencyResolver<IExperienceController>.Resolve().CurrentLevel.Value;
        List<PlantStrain> strains = DependencyResolver<IPlantingController>.Resolve().Strains.ToList();
        var groups = SeparateStrains(strains);
        CalculateGroupDemands(groups, currentLevel);
        var forceConstValues = _staticData.ForceDistributedValues ?? new List<Dictionary<string, int>>();
        // Example: with three preset tables, levels 1 to 3 use presets and level 4 onward is
        // computed.
        var distribution = currentLevel <= forceConstValues.Count 
            ? GetPredefinedDemandDistribution(currentLevel, forceConstValues) ?? GetDemandDistribution(groups)
            : GetDemandDistribution(groups);
        UpdateGlobalMarketDemands(distribution, updateType);
    }

    /// <summary>
    /// Takes the preset for currentLevel from entry currentLevel - 1, keyed by strain name. Names
    /// that resolve to no strain are dropped. Null is returned when no entry exists or nothing
    /// resolves, which sends the caller to the computed split.
    /// </summary>
    private Dictionary<PlantStrain, int> GetPredefinedDemandDistribution(int currentLevel,
        List<Dictionary<string, int>> forceDistributionList)
    {
        if (forceDistributionList == null || forceDistributionList.Count < currentLevel)
        {
            return null;
        }

        IPlantingController pController = DependencyResolver<IPlantingController>.Resolve();
        Dictionary<PlantStrain,int> result = new Dictionary<PlantStrain, int>();
        var forceDistribution = forceDistributionList[currentLevel - 1];
        if (forceDistribution == null || forceDistribution.Count == 0)
        {
            return null;
        }
        
        foreach (KeyValuePair<string,int> kvp in forceDistribution)
        {
            PlantStrain strain = pController.GetStrain(kvp.Key);
            if (strain == null)
            {
                continue;
            }
            result[strain] = kvp.Value;
        }

        if (result.Count == 0)
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// Each group writes its strains' values into one shared dictionary; every strain sits in
    /// exactly one group, so no entry is overwritten.
    /// </summary>
    private Dictionary<PlantStrain, int> GetDemandDistribution(List<StrainLevelGroup> groups)
    {
        Dictionary<PlantStrain, int> distribution = new Dictionary<PlantStrain, int>();
        for (int i = 0; i < groups.Count; i++)
        {
            groups[i].DistributeDemand(distribution);
        }

        return distribution;
    }

    /// <summary>
    /// Assigns CalculatedDemand to each group, with groups ordered from highest to lowest unlock
    /// level. The highest unlocked (key) group gets 20, lower groups get falling shares and locked
    /// groups get 0. The locked group just above the key, if any, gets up to 5, and the rest of the
    /// 100 is added to the last counted group. Example: level 4, groups at 5, 3, 1,
    /// MaxNumberInDemandGroup 3: key 3 gets 20, group 1 gets round(80 / 5) = 16, leaving 64; group
    /// 5 gets 5 and group 1 gets 59 more, giving 5, 20, 75.
    /// </summary>
    private void CalculateGroupDemands(List<StrainLevelGroup> groups, int keyLevel)
    {
        if (groups.Count == 0)
        {
            throw new InvalidOperationException("No active groups");
        }

        if (groups.Count == 1)
        {
            // A single group takes the whole 100, locked or not.
            groups[0].CalculatedDemand = 100;
            return;
        }

        int maxGroups = _staticData.MaxNumberInDemandGroup;
        if (maxGroups <= 0)
        {
            throw new InvalidOperationException("Max groups number should be positive");
        }

        // Replaces the player level with the unlock level of the key group.
        keyLevel = FindKeyLevel(groups, keyLevel);
        
        int activeGroupCount = 0;
        int existingKeyGroupIndex = 0;
        
        for (int i = 0; i < groups.Count; i++)
        {
            if (groups[i].UnlockLevel > keyLevel)
            {
                //Locked group is inactive
                continue;
            }

            if (groups[i].UnlockLevel == keyLevel)
            {
                // Index of the next higher, still locked group, or -1 when the key group is the
                // highest one. That locked group is counted as active so it can receive the small
                // share after the loop.
                existingKeyGroupIndex = i - 1; // prev Group
                if (existingKeyGroupIndex >= 0)
                {
                    activeGroupCount += 1; 
                }
            }
            
            activeGroupCount++;
        }

        // Capping the count limits how many unlocked groups receive computed shares; once the
        // count reaches 0, the remaining groups get 0.
        if (activeGroupCount > maxGroups)
        {
            activeGroupCount = maxGroups;
        }
        
        int demand = 20;
        if (existingKeyGroupIndex >= 0)
        {
            // The locked group's extra count is taken back here, because it is filled after the
            // loop rather than inside it.
            activeGroupCount--;
        }
        
        // len keeps the capped count of unlocked groups, so existingKeyGroupIndex + len points at
        // the last group that receives a computed share.
        int len = activeGroupCount;
        int activeGroupIndex = 1;
        int demandLeft = 100;
        for (int i = 0; i < groups.Count; i++)
        {
            if (activeGroupCount == 0)
            {
                groups[i].CalculatedDemand = 0;
                continue;
            }

            if (groups[i].UnlockLevel > keyLevel)
            {
                //Locked group is inactive
                groups[i].CalculatedDemand = 0;
            }
            else if (groups[i].UnlockLevel == keyLevel)
            {
                // demand becomes the remaining 80, which the lower groups then divide.
                groups[i].CalculatedDemand = demand;
                demandLeft -= demand;
                demand = 100 - demand;
                activeGroupCount--;
                activeGroupIndex++;
            }
            else
            {
                //Towards low levels demand drops
                if (activeGroupCount > 1 || existingKeyGroupIndex >= 0)
                {
                    // The second active group gets demand / 5, the third gets that result / 1.5,
                    // and each later group gets the previous value / 1.25, all rounded. Example
                    // starting from 80: 16, then 11, then 9.
                    switch (activeGroupIndex)
                    {
                        case 2:
                            demand = (int)Math.Round(demand / 5f);
                            activeGroupIndex++;
                            break;
                        case 3:
                            demand = (int)Math.Round(demand / 1.5f);
                            activeGroupIndex++;
                            break;
                        default:
                            demand = (int)Math.Round(demand / 1.25f);
                            break;
                    }

                    groups[i].CalculatedDemand = demand;
                    demandLeft -= demand;
                    activeGroupCount--;
                }
                else //Last active group
                {
                    // When no locked group is waiting, the last active group absorbs the remainder
                    // so the total is 100.
                    groups[i].CalculatedDemand = demandLeft;
                    activeGroupCount--;
                }
            }
        }


        if (existingKeyGroupIndex >= 0)
        {
            if (maxGroups > 1)
            {
                int keyDemand = 5;
                // The locked group gets at most 5, and any remainder past that goes to the last
                // active group.
                groups[existingKeyGroupIndex].CalculatedDemand = Mathf.Min(demandLeft, keyDemand);
                groups[existingKeyGroupIndex + len].CalculatedDemand +=
                    Mathf.Max(0, demandLeft - keyDemand);
            }
            else
            {
                // With MaxNumberInDemandGroup 1, the whole remainder goes to the key group itself.
                groups[existingKeyGroupIndex + 1].CalculatedDemand += demandLeft;
            }
        }
        
    }

    private int CalculateKeyGroupDemand(int activeGroupCount)
    {
        // Returns 100 - 3 * activeGroupCount, never below 1.
        return Math.Max(1, 100 - 3 * activeGroupCount);
    }

    /// <summary>
    /// Scans groups from the highest unlock level down and returns the first level not above the
    /// player level. If every group is above it, the lowest group's level is used.
    /// </summary>
    private int FindKeyLevel(List<StrainLevelGroup> groups, int keyLevel)
    {
        int foundIndex = groups.Count - 1;
        for (int i = 0; i < groups.Count; i++)
        {
            StrainLevelGroup lGroup = groups[i];
            if (lGroup.UnlockLevel <= keyLevel)
            {
                foundIndex = i;
                break;
            }
        }

        return groups[foundIndex].UnlockLevel;
    }

    /// <summary>
    /// Sorts the given list in place by descending unlock level and starts a new group each time
    /// the level drops, so groups come out highest first, one per distinct level. Needs at least
    /// one strain, because strains[0] is read unconditionally.
    /// </summary>
    private List<StrainLevelGroup> SeparateStrains(List<PlantStrain> strains)
    {
        SortByUnlockLevel(strains);
        List<StrainLevelGroup> result = new List<StrainLevelGroup>();
        PlantStrain first = strains[0];
        StrainLevelGroup group = new StrainLevelGroup(){UnlockLevel = first.UnlockLevel};
        group.Strains.Add(first);
        result.Add(group);
        for (int i = 1; i < strains.Count; i++)
        {
            PlantStrain strain = strains[i];
            int strainLevel = strain.UnlockLevel;
            group = result[result.Count - 1];
            if (strainLevel < group.UnlockLevel)
            {
                group = new StrainLevelGroup(){ UnlockLevel = strain.UnlockLevel };
                result.Add(group);
            }
            group.Strains.Add(strain);
        }

        return result;
    }

    private static void SortByUnlockLevel(List<PlantStrain> strains)
    {
        strains.Sort((s1, s2) => s2.UnlockLevel.CompareTo(s1.UnlockLevel));
    }
    
    private static void SortByPoints(List<PlantStrain> strains)
    {
        strains.Sort((s1, s2) => s2.Points.CompareTo(s1.Points));
    }

    private static int SumPoints(List<PlantStrain> strains)
    {
        int sum = 0;
        for (int i = 0; i < strains.Count; i++)
        {
            sum += strains[i].Points;
        }

        return sum;
    }

    private void InitDemandDistribution()
    {
        _distribution.Init(_demands);
    }

    private void UpdateSingleDemand(Demand demand)
    {
        _distribution.UpdateDemand(demand);
    }

    public int GenerateDemandQuantity()
    {
        return _staticData.DemandQuantityDistribution.DataHit();
    }

    #region IDemandController

    public IReadonlyList<IMarketDemand> MarketDemands => _demands;

    #endregion

    #region IController
    
    /// <summary>
    /// Restores demands from saved state when it has any, otherwise computes them fresh. The
    /// distribution is built only afterwards so it starts with a slot for each demand, and events
    /// are wired last.
    /// </summary>
    public void Init(DemandsState state, DemandEconomyStaticData staticData)
    {
        _staticData = staticData;
        if (state != null && state.Demands != null && state.Demands.Count > 0)
        {
            for (int i = 0; i < state.Demands.Count; i++)
            {
                MarketDemand demand = new MarketDemand();
                demand.Init(state.Demands[i]);
                _demands.Add(demand);
            }
        }
        else
        {
            // Runs before the distribution exists, so the demands added here reach it through its
            // initial pass rather than its change handler.
            CalculateGlobalDemand(MarketDemandUpdateType.None);
        }

        InitDemandDistribution();
        Subscribe();
    }

    public void DeInit()
    {
        UnSubscribe();
        _demands.Dispose();
    }

    /// <summary>
    /// Snapshot of every demand's strain name and share, for saving.
    /// </summary>
    public DemandsState GetState()
    {
        return new DemandsState()
        {
            Demands = _demands.AsReadonly().Select(md => md.GetState()).ToList()
        };
    }
    #endregion

    public void UpdateDemand(IDemandUser demandUser)
    {
        UpdateSingleDemand(demandUser.Demand);
    }

    public void UpdateDemandUsers(IEnumerable<IDemandUser> users)
    {
        foreach (IDemandUser demandUser in users)
        {
            UpdateSingleDemand(demandUser.Demand);
        }
    }
    
    
    /// <summary>
    /// Each context gets a fresh quantity drawn from the static data's demand quantity
    /// distribution.
    /// </summary>
    public IDemandContext CreateDemandContext(IDemand demand)
    {
        return new DemandContext(demand, GenerateDemandQuantity());
    }


    private void Subscribe()
    {
        
        IGameTime gameTime = DependencyResolver<IGameTime>.Resolve();
        IPlantingController plantingController = DependencyResolver<IPlantingController>.Resolve();
        // Only strains still locked at this point get the unlock handler, which recalculates
        // whenever IsLocked reports a change.
        foreach (PlantStrain pStrain in plantingController.Strains)
        {
            if (pStrain.IsLocked.Value)
            {
                pStrain.IsLocked.Changed += OnStrainUnlocked;
            }
        }
        gameTime.Days.ValueChanged += OnDaysValueChanged;
        gameTime.Weeks.ValueChanged += OnWeeksValueChanged;
        IReadOnlyProperty<int> levelProperty = DependencyResolver<IExperienceController>.Resolve().CurrentLevel;
        levelProperty.ValueChanged += OnLevelChanged;
    }

    private void UnSubscribe()
    {
        IGameTime gameTime = DependencyResolver<IGameTime>.Resolve();
        IPlantingController plantingController = DependencyResolver<IPlantingController>.Resolve();
        // Detaches from every strain, including strains that were never subscribed.
        foreach (PlantStrain pStrain in plantingController.Strains)
        {
            pStrain.IsLocked.Changed -= OnStrainUnlocked;
        }
        gameTime.Days.ValueChanged -= OnDaysValueChanged;
        gameTime.Weeks.ValueChanged -= OnWeeksValueChanged;
        IReadOnlyProperty<int> levelProperty = DependencyResolver<IExperienceController>.Resolve().CurrentLevel;
        levelProperty.ValueChanged -= OnLevelChanged;
    }

    private void OnStrainUnlocked()
    {
        CalculateGlobalDemand(MarketDemandUpdateType.NewStrainUnlocked);
        UpdateDemandUsers();
    }

    private void OnLevelChanged(int level)
    {
        // Recalculates only on reaching the first level past the preset tables, where the computed
        // split takes over. Example: with three presets, this happens at level 4; levels covered
        // by presets are not recalculated here.
        int forcedLevelsCount = _staticData.ForceDistributedValues?.Count ?? 0;
        if (level == forcedLevelsCount + 1)
        {
            CalculateGlobalDemand(MarketDemandUpdateType.Daily);
            UpdateDemandUsers();
        }
    }

    private void OnWeeksValueChanged(int weekIndex)
    {
        CalculateGlobalDemand(MarketDemandUpdateType.Weekly);
        UpdateDemandUsers();
    }

    private void OnDaysValueChanged(int dayIndex)
    {
        // No daily change when the day index equals the configured DaysMin.
        if (dayIndex == Game.Controller.StaticData.GameTime.DaysMin)
        {
            return;
        }
        CalculateDailyDemand();
        UpdateDemandUsers();
    }

    private void UpdateDemandUsers()
    {
        IEnumerable<IDemandUser> users =  GetUsers();
        UpdateDemandUsers(users);
    }

    private IEnumerable<IDemandUser> GetUsers()
    {
        return DependencyResolver<IDemandUsersController>.Resolve().GetDemandUsers();
    }

    /// <summary>
    /// Applies a distribution. Existing demands for listed strains get the new share, and a listed
    /// strain without a demand gets a new one, which the distribution picks up through the
    /// collection's Add event. Demands for unlisted strains stay in the collection with their share
    /// set to 0.
    /// </summary>
    private void UpdateGlobalMarketDemands(Dictionary<PlantStrain, int> distribution, MarketDemandUpdateType updateType)
    {
        foreach (KeyValuePair<PlantStrain, int> kvp in distribution)
        {
            MarketDemand demand = _demands.AsReadonly().Find(md => md.Strain == kvp.Key);
            if (demand == null)
            {
                demand = new MarketDemand();
                demand.Init(kvp.Key, kvp.Value);
                _demands.Add(demand);
            }
            else
            {
                demand.SetMarketShare(kvp.Value, true);
            }
        }
        for (int i = 0; i < _demands.Count; i++)
        {
            if (distribution.ContainsKey(_demands[i].Strain))
            {
                continue;
            }
            _demands[i].SetMarketShare(0, true);
        }

        MarketDemandsUpdated?.Invoke(updateType);
    }
}
