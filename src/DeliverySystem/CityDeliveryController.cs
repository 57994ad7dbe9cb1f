/*
 * Keeps two sets of delivery links for a city: growhouse to warehouse, and warehouse conveyor to
 * sellhouse, each held by a private Linkage subclass as a source-to-destination dictionary. Init
 * rebuilds both sets from saved id maps, sharing one building cache across the two passes, and
 * GetState writes them back in the same id shapes. While no warehouse is owned, the growhouse side
 * falls back to the city's default sellhouse as an alternative destination, and buying a warehouse
 * drops that fallback. Deliver creates HarvestDeliveryToken objects and re-raises their successful
 * finish through DeliveryFinished, and the duration helpers turn a worker's stat into seconds
 * through the static data.
 */
using System;
using System.Collections.Generic;
using DependecyInjection;

namespace DeliverySystem
{
  /// <summary>
  /// Конроллер логистики города. 
  /// Отвечает за перемещение урожая из growhouse'ов в warehouse'ы, а так же в sellhouse'ы
  /// </summary>
  public class CityDeliveryController : ICityDeliveryController
  {
    /// <summary>
    /// Set by InitData and read by every CalculateDeliveryDuration overload, so InitData has to run
    /// before any duration is asked for.
    /// </summary>
    private CityDeliveryStaticData _staticData;
    private readonly GrowHouseLinkage _growhouseLinkage = new GrowHouseLinkage();
    private readonly WarehouseLinkage _warehouseLinakge = new WarehouseLinkage();

    public ICityDeliveryLinkage<IGrowHouseBehaviour, IWarehouseBehaviour> GrowhouseToWarehouse { get { return _growhouseLinkage; } }
    public ICityDeliveryLinkage<IWarehouseConveyor, ISellHouseBehaviour> ConveyorToSellhouse { get { return _warehouseLinakge; } }

    public void InitData(CityDeliveryStaticData staticData)
    {
      // A null argument becomes a default instance, so later duration lookups have an object to
      // call.
      _staticData = staticData ?? new CityDeliveryStaticData();
    }

    public void Init(CityDeliveryState state, CityDeliveryStaticData staticData)
    {
      // A null state is replaced with a fresh one; both linkages also accept null link maps and
      // then restore no links.
      state = state ?? new CityDeliveryState();
      var cityController = DependencyResolver<ICityController>.Resolve();
      // One cache serves both passes, so a sellhouse or warehouse looked up by id in the growhouse
      // pass is reused in the conveyor pass. Each linkage's field is cleared right after its Init,
      // so the cache does not outlive this method.
      var cachedBuildings = new Dictionary<string, IBuildingController>();

      _growhouseLinkage.CachedBuildings = cachedBuildings;
      _growhouseLinkage.Init(state.GrowHouseToWarehousesLinks, cityController);
      _growhouseLinkage.CachedBuildings = null;

      _warehouseLinakge.CachedBuildings = cachedBuildings;
      _warehouseLinakge.Init(state.WarehouseToSellhouseLinks, cityController);
      _warehouseLinakge.CachedBuildings = null;
    }

    /// <summary>
    /// Builds new dictionaries on each call from the current explicit links; the default-sellhouse
    /// fallback is not saved and is re-derived by Init.
    /// </summary>
    public CityDeliveryState GetState()
    {
      return new CityDeliveryState
      {
        GrowHouseToWarehousesLinks = _growhouseLinkage.GetState(),
        WarehouseToSellhouseLinks = _warehouseLinakge.GetState()
      };
    }

    public void DeInit()
    {
      _growhouseLinkage.DeInit();
      _warehouseLinakge.DeInit();
    }

    public void UpdateDefaultLinkage()
    {
      // Only the growhouse side has a default link; conveyor links to the default sellhouse are
      // made when a warehouse is bought.
      _growhouseLinkage.UpdateDefaultLink();
    }

    public TimeSpan CalculateDeliveryDuration(IGrowHouseBehaviour growhouse)
    {
      // With no performer assigned, -1 is passed in place of intelligence, and the static data
      // decides the duration for that case.
      var intelligence = growhouse.DeliveryPerformer == null ? -1 : growhouse.DeliveryPerformer.Human.Intelligence.Value;

      return TimeSpan.FromSeconds(_staticData.GetGrowhouseDeliveryDuration(intelligence));
    }

    public TimeSpan CalculateDeliveryDuration(IWarehouseBehaviour warehouse, IWarehouseConveyor conveyor)
    {
      // Same pattern as the growhouse overload, but reads the conveyor performer's strength and
      // uses the storage duration table.
      var strength = conveyor.DeliveryPerformer == null ? -1 : conveyor.DeliveryPerformer.Human.Strength.Value;

      return TimeSpan.FromSeconds(_staticData.GetStorageDeliveryDuration(strength));
    }

    public TimeSpan CalculateDeliveryDuration(IWarehouseConveyor conveyor)
    {
      // Uses the conveyor duration table rather than the storage one, with the same -1 value when
      // no performer is assigned.
      var strength = conveyor.DeliveryPerformer == null ? -1 : conveyor.DeliveryPerformer.Human.Strength.Value;

      return TimeSpan.FromSeconds(_staticData.GetConveyorDeliveryDuration(strength));
    }

    public bool IsAlternativeLinked(IGrowHouseBehaviour growhouse)
    {
      // The answer is the same for every growhouse: it is true while the default sellhouse stands
      // in as the fallback destination.
      return _growhouseLinkage.DefaultSellhouseAcitve;
    }

    /// <summary>
    /// Checks the cache first and asks the city only on a miss. Only non-null buildings are cached,
    /// so a missing id is queried again each time, and a null cache means every call goes to the
    /// city.
    /// </summary>
    private static IBuildingController GetCahedBuilding(string id, ICityController city, Dictionary<string, IBuildingController> cache)
    {
      IBuildingController result;

      if (cache == null || !cache.TryGetValue(id, out result))
      {
        result = city.GetBuilding(id);

        if (result == null)
        {
          return null;
        }

        if (cache != null)
        {
          cache[id] = result;
        }
      }

      return result;
    }

    private static string ReolveId(IWarehouseConveyor conveyor)
    {
      // Joins the warehouse building id and the conveyor id with '#'; for example, building "w1"
      // with conveyor 2 gives "w1#2".
      return conveyor.Warehouse.Building.Id + "#" + conveyor.Id;
    }

    private static string ResolveId(IWarehouseBehaviour warehouse)
    {
      return warehouse.Building.Id;
    }

    /// <summary>
    /// Non-generic base that holds the delivery-finished event and the subscription wiring shared
    /// by both linkage types.
    /// </summary>
    private abstract class Linkage
    {
      public event Action<HarvestDeliveryToken> DeliveryFinished;

      protected void RaiseDeliveryFinished(HarvestDeliveryToken token)
      {
        if (DeliveryFinished != null)
        {
          DeliveryFinished(token);
        }
      }

      protected void TokenOnFinished(HarvestDeliveryToken token)
      {
        // The handler unsubscribes first, so each token is relayed at most once. Only tokens that
        // finished without cancellation are reported.
        token.Finished -= TokenOnFinished;

        if (token.HasFinished && !token.Cancelled)
        {
          RaiseDeliveryFinished(token);
        }
      }

      protected bool CanDestinationReceiveDelivery(IHarvestDeliveryDestination destination)
      {
        return destination.CanReceiveHarvest.Value;
      }

      /// <summary>
      /// Subscribes the source to changes in the destination's CanReceiveHarvest and refreshes the
      /// source at once. OnUnlinked must receive the same pair to remove the handler.
      /// </summary>
      protected void OnLinked(IHarvestDeliveryStateOwner source, IHarvestDeliveryDestination destination)
      {
        destination.CanReceiveHarvest.Changed += source.UpdateDeliveryState;
        source.UpdateDeliveryState();
      }

      protected void OnUnlinked(IHarvestDeliveryStateOwner source, IHarvestDeliveryDestination destination)
      {
        destination.CanReceiveHarvest.Changed -= source.UpdateDeliveryState;
        source.UpdateDeliveryState();
      }
    }

    /// <summary>
    /// Each source has at most one explicit destination, and one destination may serve many
    /// sources.
    /// </summary>
    private abstract class Linkage<TLinkSource, TDestination> : Linkage, ICityDeliveryLinkage<TLinkSource, TDestination>
      where TLinkSource : class, IHarvestDeliveryStateOwner
      where TDestination : class, IHarvestDeliveryDestination
    {
      protected readonly Dictionary<TLinkSource, TDestination> Links = new Dictionary<TLinkSource, TDestination>();

      public event Action<TLinkSource> LinkChanged;

      public TDestination GetLink(TLinkSource source)
      {
        TDestination destination;
        // A null source returns null before the dictionary lookup, because Dictionary throws on a
        // null key.
        return source == null || !Links.TryGetValue(source, out destination) ? null : destination;
      }

      public bool IsLinked(TLinkSource source)
      {
        // A source counts as linked when it has an explicit link or the subclass supplies an
        // alternative. The destination overload below checks explicit links only, and
        // ContainsValue scans every entry.
        return source != null && (Links.ContainsKey(source) || HasAlternativeLinkage(source));
      }

      public bool IsLinked(TDestination destination)
      {
        return destination != null && Links.ContainsValue(destination);
      }

      public bool CanDeliver(TLinkSource source)
      {
        // An explicit link takes precedence over the alternative destination.
        var destination = (IHarvestDeliveryDestination)GetLink(source) ?? TryGetAlternativeLink(source);

        return destination != null && CanDestinationReceiveDelivery(destination);
      }

      /// <summary>
      /// Never replaces an existing link. If the source is already linked, the result is true only
      /// when that link is this same destination object; otherwise it is false and nothing changes.
      /// To re-target a source, call Unlink first.
      /// </summary>
      public bool Link(TLinkSource source, TDestination destination)
      {
        var link = GetLink(source);

        if (link != null)
        {
          return ReferenceEquals(link, destination);
        }

        AddLink(source, destination);

        return true;
      }

      public bool Unlink(TLinkSource source)
      {
        var link = GetLink(source);

        if (link == null)
        {
          return false;
        }

        var removed = Links.Remove(source);

        // Unhooking and refreshing the source come before LinkChanged, so listeners see the
        // source's updated delivery state.
        OnUnlinked(source, link);

        if (removed)
        {
          RaiseLinkChanged(source);
        }

        return removed;
      }

      /// <summary>
      /// Returns null when neither an explicit nor an alternative destination exists. The token is
      /// created but not started here. The linkage listens to its Finished event so it can relay a
      /// successful delivery through DeliveryFinished.
      /// </summary>
      public HarvestDeliveryToken Deliver(TLinkSource linkSource, IHarvestDeliverySource source, Harvest box)
      {
        var destination = (IHarvestDeliveryDestination)GetLink(linkSource) ?? TryGetAlternativeLink(linkSource);

        if (destination == null)
        {
          return null;
        }

        var token = new HarvestDeliveryToken(source, destination, box);

        token.Finished += TokenOnFinished;

        return token;
      }

      protected void AddLink(TLinkSource source, TDestination destination)
      {
        // The indexer stores the link without checking for an existing entry; Link does that check
        // before calling here.
        Links[source] = destination;

        OnLinked(source, destination);

        RaiseLinkChanged(source);
      }

      protected void RaiseLinkChanged(TLinkSource source)
      {
        if (LinkChanged != null)
        {
          LinkChanged(source);
        }
      }

      /// <summary>
      /// The base linkage has no fallback; GrowHouseLinkage overrides this and
      /// TryGetAlternativeLink.
      /// </summary>
      protected virtual bool HasAlternativeLinkage(TLinkSource source)
      {
        return false;
      }

      protected virtual IHarvestDeliveryDestination TryGetAlternativeLink(TLinkSource source)
      {
        return null;
      }

      #region ICityDeliveryLinkage<TLinkSource,TDestination> members

      /// <summary>
      /// Forwards to the base event, so subscribers through the interface and through the class
      /// share one handler list.
      /// </summary>
      event Action<HarvestDeliveryToken> ICityDeliveryLinkage<TLinkSource, TDestination>.DeliveryFinished
      {
        add
        {
          DeliveryFinished += value;
        }
        remove
        {
          DeliveryFinished -= value;
        }
      }

      #endregion
    }

    /// <summary>
    /// Growhouse-to-warehouse links, saved as a map from growhouse building id to warehouse
    /// building id, plus the default sellhouse fallback used while no warehouse is owned.
    /// </summary>
    private class GrowHouseLinkage : Linkage<IGrowHouseBehaviour, IWarehouseBehaviour>, IDeInitializable, IController<Dictionary<string, string>, ICityController>, IStateOwner<Dictionary<string, string>>
    {
      /// <summary>
      /// The controller fills this only for the duration of Init, so GetCahedBuilding falls back to
      /// the city if it is null at other times.
      /// </summary>
      public Dictionary<string, IBuildingController> CachedBuildings;
      private ISellHouseBehaviour _alternativeLink;

      /// <summary>
      /// Becomes true once a bought warehouse is seen, a link is restored, or a purchase handler
      /// fires; while it is false, the default sellhouse may be used.
      /// </summary>
      private bool _hasWarehouse;
      private ICityController _city;

      public bool DefaultSellhouseAcitve
      {
        get { return _alternativeLink != null; }
      }

      public void Init(Dictionary<string, string> state, ICityController city)
      {
        _city = city;
        var defaultSellhouse = city.DefaultSellhouse;

        for (var i = 0; i < city.Buildings.Count; i++)
        {
          var building = city.Buildings[i];

          // Unbought warehouses get a purchase handler only while no owned warehouse or restored
          // link has been found yet in the scan order. Buildings later in the list are not
          // subscribed.
          if (!_hasWarehouse && building.Type.Type == GameConstants.BuildingConstants.BuildingType.Warehouse)
          {
            if (building.IsBought.Value)
            {
              _hasWarehouse = true;
            }
            else
            {
              building.IsBought.SChanged += OnAnyWarehouseBought;
            }
          }

          // A null state skips link restore but still lets the warehouse scan above run for every
          // building.
          if (state == null || building.Type.Type != GameConstants.BuildingConstants.BuildingType.Manufacture)
          {
            continue;
          }

          string linkId;

          if (!state.TryGetValue(building.Id, out linkId))
          {
            continue;
          }

          var destinationBuildng = GetCahedBuilding(linkId, city, CachedBuildings);

          if (destinationBuildng == null)
          {
            Logger.Error.Log(this, "Missing link! " + building.Id + " to " + linkId);
            continue;
          }

          // A restored link implies that a warehouse exists, so the fallback below is not used.
          _hasWarehouse = true;

          // The cast requires the saved id to name a building whose behaviour implements
          // IWarehouseBehaviour.
          var destination = (IWarehouseBehaviour)destinationBuildng.Behaviour;
          var source = (IGrowHouseBehaviour)building.Behaviour;

          Logger.Info.Log(this, "Successfully linking " + destination.Building.Id + " to " + source.Building.Id);

          AddLink(source, destination);
        }

        // Fallback case: with no owned warehouse and no restored link, every Manufacture building
        // is wired to the default sellhouse's CanReceiveHarvest.
        if (!_hasWarehouse && defaultSellhouse != null)
        {
          _alternativeLink = defaultSellhouse;

          UpdateAllGrowhousesStates(true, _alternativeLink, city);
        }
      }

      /// <summary>
      /// Picks up a default sellhouse that became available after Init, read from
      /// Game.Controller.City rather than the stored city. It then wires every growhouse to the
      /// current fallback; with no fallback, each growhouse only refreshes its delivery state.
      /// </summary>
      public void UpdateDefaultLink()
      {
        if (_alternativeLink == null && !_hasWarehouse && Game.Controller.City.DefaultSellhouse != null)
        {
          _alternativeLink = Game.Controller.City.DefaultSellhouse;
        }

        UpdateAllGrowhousesStates(true, _alternativeLink, _city);
      }

      /// <summary>
      /// Handler attached to unbought warehouses. It ignores non-warehouse senders and drops the
      /// fallback. It unhooks growhouses from the previous default sellhouse, and if the city has a
      /// default growhouse, links it to the warehouse just bought.
      /// </summary>
      private void OnAnyWarehouseBought(IBuildingController sender)
      {
        if (sender.Type.Type != GameConstants.BuildingConstants.BuildingType.Warehouse)
        {
          return;
        }

        _hasWarehouse = true;

        var bought = (IWarehouseBehaviour)sender.Behaviour;
        var prevLink = _alternativeLink;
        _alternativeLink = null;
        // If there was no fallback, prevLink is null and the growhouses only refresh their
        // delivery state.
        UpdateAllGrowhousesStates(false, prevLink);

        if (_city.DefaultGrowhouse != null)
        {
          Link(_city.DefaultGrowhouse, bought);
        }
      }

      public Dictionary<string, string> GetState()
      {
        var result = new Dictionary<string, string>();

        foreach (var pair in Links)
        {
          var source = pair.Key;

          var destination = pair.Value;

          result.Add(source.Building.Id, destination.Building.Id);
        }

        return result;
      }

      public void DeInit()
      {
      }

      protected override bool HasAlternativeLinkage(IGrowHouseBehaviour source)
      {
        return _alternativeLink != null;
      }

      protected override IHarvestDeliveryDestination TryGetAlternativeLink(IGrowHouseBehaviour source)
      {
        return _alternativeLink;
      }

      /// <summary>
      /// For each Manufacture building, subscribes it to or unsubscribes it from currentLink's
      /// CanReceiveHarvest. When currentLink is null, it only refreshes the building's state. A
      /// null city is resolved here, as in the purchase handler's call.
      /// </summary>
      private void UpdateAllGrowhousesStates(bool doLink, IHarvestDeliveryDestination currentLink, ICityController city = null)
      {
        city = city ?? DependencyResolver<ICityController>.Resolve();

        for (var i = 0; i < city.Buildings.Count; i++)
        {
          var building = city.Buildings[i];

          if (building.Type.Type != GameConstants.BuildingConstants.BuildingType.Manufacture)
          {
            continue;
          }

          var behaviour = (IGrowHouseBehaviour)building.Behaviour;
          if (currentLink != null)
          {
            if (doLink)
            {
              OnLinked(behaviour, currentLink);
            }
            else
            {
              OnUnlinked(behaviour, currentLink);
            }
          }
          else
          {
            behaviour.UpdateDeliveryState();
          }
        }
      }
    }

    /// <summary>
    /// Conveyor-to-sellhouse links, saved as warehouse building id, then conveyor id, then
    /// sellhouse building id. A purchase hook links the first conveyor to the default sellhouse.
    /// </summary>
    private class WarehouseLinkage : Linkage<IWarehouseConveyor, ISellHouseBehaviour>, IDeInitializable, IController<Dictionary<string, Dictionary<int, string>>, ICityController>, IStateOwner<Dictionary<string, Dictionary<int, string>>>
    {
      public Dictionary<string, IBuildingController> CachedBuildings;

      /// <summary>
      /// Only warehouses that appear in the saved state can set this, so a bought warehouse with no
      /// saved links leaves it false.
      /// </summary>
      private bool _hasBoughtWarehouse;
      private ICityController _city;

      public void Init(Dictionary<string, Dictionary<int, string>> state, ICityController city)
      {
        _city = city;
        var count = city.Buildings.Count;

        for (var i = 0; i < count; i++)
        {
          var building = city.Buildings[i];

          if (building.Type.Type != GameConstants.BuildingConstants.BuildingType.Warehouse)
          {
            continue;
          }

          Dictionary<int, string> buildingConveyorToSellhouseLinks;

          if (state == null || !state.TryGetValue(building.Id, out buildingConveyorToSellhouseLinks))
          {
            continue;
          }

          var warehouse = (IWarehouseBehaviour)building.Behaviour;
          _hasBoughtWarehouse = _hasBoughtWarehouse || warehouse.Building.IsBought.Value;

          foreach (var pair in buildingConveyorToSellhouseLinks)
          {
            // Unknown conveyor ids and missing sellhouses are skipped without logging, unlike the
            // growhouse side.
            var conveyor = warehouse.ResolveConveyor(pair.Key);
            if (conveyor == null)
            {
              continue;
            }

            var destinationBuildng = GetCahedBuilding(pair.Value, city, CachedBuildings);
            if (destinationBuildng == null)
            {
              continue;
            }

            var destination = (ISellHouseBehaviour)destinationBuildng.Behaviour;

            Logger.Info.Log(this, "Successfully linking " + warehouse.Building.Id + "'s conveyor #" + pair.Key + " to " + destination.Building.Id);

            AddLink(conveyor, destination);
          }
        }

        // With no bought warehouse among the saved ones, every warehouse gets the purchase
        // handler.
        if (!_hasBoughtWarehouse)
        {
          for (var i = 0; i < count; i++)
          {
            var building = city.Buildings[i];

            if (building.Type.Type != GameConstants.BuildingConstants.BuildingType.Warehouse)
            {
              continue;
            }
            building.IsBought.SChanged += B_IsBought_SChanged;
          }
        }
      }

      /// <summary>
      /// Runs on the first purchase event from any warehouse. It links that warehouse's conveyor 0
      /// to the default sellhouse, unless the conveyor is already linked, and then detaches from
      /// all warehouses so it fires only once.
      /// </summary>
      private void B_IsBought_SChanged(IBuildingController sender)
      {
        var warehouse = (IWarehouseBehaviour)sender.Behaviour;
        var conveyor = warehouse.ResolveConveyor(0);
        if (_city.DefaultSellhouse != null && conveyor != null)
          Link(conveyor, _city.DefaultSellhouse);
        var count = _city.Buildings.Count;
        for (var i = 0; i < count; i++)
        {
          var building = _city.Buildings[i];

          if (building.Type.Type != GameConstants.BuildingConstants.BuildingType.Warehouse)
          {
            continue;
          }
          building.IsBought.SChanged -= B_IsBought_SChanged;
        }
        _hasBoughtWarehouse = true;
      }

      /// <summary>
      /// Groups the links by warehouse. For example, conveyors 0 and 1 of "w1" linked to "s1" and
      /// "s2" give {"w1": {0: "s1", 1: "s2"}}.
      /// </summary>
      public Dictionary<string, Dictionary<int, string>> GetState()
      {
        var result = new Dictionary<string, Dictionary<int, string>>();

        foreach (var pair in Links)
        {
          var id = pair.Key.Warehouse.Building.Id;

          Dictionary<int, string> link;

          if (!result.TryGetValue(id, out link))
          {
            result[id] = link = new Dictionary<int, string>();
          }

          link[pair.Key.Id] = pair.Value.Building.Id;
        }

        return result;
      }

      public void DeInit() { }
    }
  }
}
