/*
 * Builds and owns a city's building controllers from static data plus saved state, and tracks
 * which buildings are bought, which are the default sell and grow houses, and whether the view
 * shows the map or a building interior. Init creates the delivery controller and walks the static
 * building list, taking each building's state from the save, then from presets, then as a new
 * empty state. It then resolves the default houses, binds to the player's level for unlocks, and
 * restores any deliveries queued through RegisterForRestore. The navigation, spawn/destroy and
 * crossroad systems are attached by their own Init calls. GetState writes back only the buildings
 * that IsSavebleBuilding accepts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Linq;
using DependecyInjection;
using Gameplay.Infrastructure.Cities.StaticData;
using PathfindingSystem.Hierarchical;
using Core.Serialization;
using UnityEngine;

namespace Gameplay.Infrastructure.Cities.Controllers
{
    public class CityController :
        ICityController,
        DeliverySystem.IHarvestDeliveryRestorer,
        IController<CityState, CityStaticData>
    {
        /// <summary>
        /// Kept so DeInit can detach OnUserLevelChanged from the same property it was bound to.
        /// </summary>
        private IReadOnlyProperty<int> _userLevel;
        private readonly Property<LocationStates> _look = new Property<LocationStates>();
        private readonly Property<IBuildingController> _currentInterior = new Property<IBuildingController>();

        /// <summary>
        /// Holds every building, in the order of the static data list; Buildings exposes it
        /// read-only.
        /// </summary>
        private readonly EList<BuildingController, IBuildingController> _buildings =
            new EList<BuildingController, IBuildingController>();

        /// <summary>
        /// Starts with the buildings bought at Init and grows as OnBuildingBought fires for later
        /// purchases.
        /// </summary>
        private readonly EList<BuildingController, IBuildingController> _boughtBuildings =
            new EList<BuildingController, IBuildingController>();
        
        private SpawnDestroyCityController _spawnDestroyController;
        
        private CitizenCrossRoadSystem _crossRoadSystem;
        
        private DeliverySystem.CityDeliveryController _deliveryController;
        /// <summary>
        /// Created on the first RegisterForRestore call and emptied once RestoreDeliveries has run.
        /// </summary>
        private List<DeliverySystem.IRestoreableHarvestDelivery> _deliveriesToRestore;

        private PathfindingSystem.CityPathfindingSystem _cityPathfindingSystem;

        /// <summary>
        /// The registered lambdas read the fields each time they are invoked. Resolving before Init
        /// or InitNavigationSystem therefore yields whatever the field holds at that moment, which
        /// is null at first.
        /// </summary>
        public CityController()
        {
            DependencyResolver<ICityDeliveryController>.Register(() => DeliveryController);
            DependencyResolver<DeliverySystem.IHarvestDeliveryRestorer>.Register(() => this);
            DependencyResolver<PathfindingSystem.CityPathfindingSystem>.Register(() => _cityPathfindingSystem);
        }

        public IReadonlyList<IBuildingController> Buildings => _buildings;

        public IReadonlyList<IBuildingController> BoughtBuildings => _boughtBuildings;

        public IReadOnlyProperty<IBuildingController> CurrentInterrior => _currentInterior;

        public IReadOnlyProperty<LocationStates> Look => _look;

        public CityStaticData Type { get; private set; }
        public CitizenCrossRoadSystem CrossRoadSystem => _crossRoadSystem;
        
        public PathfindingSystem.CityPathfindingSystem CityPathfindingSystem => _cityPathfindingSystem;
        
        public SpawnDestroyCityController SpawnDestroyController => _spawnDestroyController;
        
        public ICityDeliveryController DeliveryController => _deliveryController;
        public ISellHouseBehaviour DefaultSellhouse { get; private set; }
        public IGrowHouseBehaviour DefaultGrowhouse { get; private set; }

        public void Init(CityState cityState, CityStaticData staticData)
        {
            _deliveryController = new DeliverySystem.CityDeliveryController();
            // Null static data or state is replaced with empty instances, so the loop below runs
            // over the defaults.
            Type = staticData ?? new CityStaticData();
            cityState = cityState ?? new CityState();

            _deliveryController.InitData(Type.Delivery);

            int boughtCount = 0;
            // When the save already names a default house, these flags start true and the loop
            // skips choosing one. InitDefaultBuilldings then resolves it by id.
            bool booletSell = !string.IsNullOrEmpty(cityState.DefaultSellhouseId);
            bool booleGrow = !string.IsNullOrEmpty(cityState.DefaultGrowhouseId);

            for (int i = 0; i < Type.Buildings.Count; i++)
            {
                var btype = Type.Buildings[i];
                bool lockedByType = Type.LockedTypes.Contains(btype.Type);

                BuildingController buildingController;
                // State lookup order is: saved state by TypeId, then a preset, else a fresh empty
                // state.
                var bstate = cityState.BuildingStates.Find(s => s.TypeId == btype.Id);

                if (bstate == null && Type.PresetBuildings != null)
                {
                    bstate = Type.PresetBuildings.Find(pb => pb.TypeId == btype.Id);
                }

                // if buildng state has been found
                if (bstate != null)
                {
                    buildingController = BuildingController.Create(
                        bstate,
                        btype, Type.BuildingsStats);
                }
                else
                {
                    bstate = BuildingState.
                        CreateEmpty(btype);

                    // A new building starts bought only if it is bought by default and its type is
                    // not locked. For example, IsBoughtByDefault true with the type in LockedTypes
                    // gives false.
                    bstate.IsBought = btype.IsBoughtByDefault && !lockedByType;
                    
                    buildingController = BuildingController.Create(bstate,
                        btype, Type.BuildingsStats);
                }

                if (buildingController.IsBought.Value)
                {
                    boughtCount++;
                }

                buildingController.IsLockedByType = lockedByType;
                buildingController.Look.Set(GameConstants.BuildingConstants.BuildingLook.Outside, false);

                // The first Sell building that is bought, or bought by default, becomes the
                // default sell house. If its Behaviour is null the flag stays false, so a later
                // Sell building can still be chosen.
                if (!booletSell && buildingController.Type.Type == GameConstants.BuildingConstants.BuildingType.Sell)
                {
                        if (buildingController.IsBought.Value ||
                            buildingController.Type.IsBoughtByDefault)
                        {
                            DefaultSellhouse = (ISellHouseBehaviour)buildingController.Behaviour;
                            booletSell = DefaultSellhouse != null;
                        }
                }

                // Same rule for the first eligible Manufacture building as the default grow house.
                if (!booleGrow && buildingController.Type.Type == GameConstants.BuildingConstants.BuildingType.Manufacture)
                {
                        if (buildingController.IsBought.Value ||
                            buildingController.Type.IsBoughtByDefault)
                        {
                            DefaultGrowhouse = (IGrowHouseBehaviour)buildingController.Behaviour;
                            booleGrow = DefaultGrowhouse != null;
                        }
                }

                _buildings.Add(buildingController);
                // Each unbought building is watched by OnBuildingBought, which moves it into
                // _boughtBuildings on its first IsBought change.
                if (buildingController.IsBought.Value)
                {
                    _boughtBuildings.Add(buildingController);
                }
                else
                {
                    buildingController.IsBought.SChanged += OnBuildingBought;
                }
            }

            // Runs after the loop because GetBuilding searches the fully filled _buildings list.
            InitDefaultBuilldings(cityState);

            #region Set States
            _look.Set(LocationStates.Map, false);
            #endregion

            // Every later level change reaches OnUserLevelChanged, which offers each building a
            // TryUnlock.
            _userLevel = DependencyResolver<IExperienceController>.Resolve().CurrentLevel;
            _userLevel.Bind(OnUserLevelChanged);

            _deliveryController.Init(cityState.Delivery, Type.Delivery);
            // Runs after the delivery controller has been initialised with saved state, so
            // restored deliveries have a controller to join.
            RestoreDeliveries();
            
            Logger.Info.LogFormat(this, "Successfully inited with {0} buildings, {1} of them are bought",
                _buildings.Count.ToString(), boughtCount.ToString());
        }

        /// <summary>
        /// Until this is called, CityPathfindingSystem and its resolver registration return null.
        /// </summary>
        public void InitNavigationSystem(HierarchicalGraph navigationGraph)
        {
            _cityPathfindingSystem = new PathfindingSystem.CityPathfindingSystem(navigationGraph);
        }


        public void InitSpawnDestroySystem(SpawnDestroyCityController data)
        {
            _spawnDestroyController = data;
            _spawnDestroyController.Init();
        }

        public void InitCitizenCrossRoadSystem(CitizenCrossRoadSystem system)
        {
            _crossRoadSystem = system;
            _crossRoadSystem.Init();
        }

        /// <summary>
        /// Fills each default still missing after the loop from the saved id, then subscribes the
        /// remaining candidate buildings so the first later purchase becomes the default. A bought
        /// Warehouse finally clears the default sell house.
        /// </summary>
        private void InitDefaultBuilldings(CityState state)
        {
            if (DefaultSellhouse == null && !string.IsNullOrEmpty(state.DefaultSellhouseId))
            {
                var building = GetBuilding(state.DefaultSellhouseId);
                DefaultSellhouse = (ISellHouseBehaviour)building.Behaviour;
            }

            if (DefaultGrowhouse == null && !string.IsNullOrEmpty(state.DefaultGrowhouseId))
            {
                var building = GetBuilding(state.DefaultGrowhouseId);
                DefaultGrowhouse = (IGrowHouseBehaviour)building.Behaviour;
            }

            var hasttoCheck = GameConstants.BuildingConstants.BuildingType.None;
            if (DefaultGrowhouse == null)
            {
                hasttoCheck |= GameConstants.BuildingConstants.BuildingType.Manufacture;
            }
            if (DefaultSellhouse == null)
            {
                hasttoCheck |= GameConstants.BuildingConstants.BuildingType.Sell;
            }

            // Each sell or manufacture building whose flag is set in the combined flags gets the
            // handler. Example: with both defaults missing it matches both Manufacture and Sell.
            if (hasttoCheck != GameConstants.BuildingConstants.BuildingType.None)
            {
                for (int i = 0; i < Buildings.Count; i++)
                {
                    var buildng = Buildings[i];
                    var btype = buildng.Type.Type;
                    if ((btype == GameConstants.BuildingConstants.BuildingType.Manufacture ||
                         btype == GameConstants.BuildingConstants.BuildingType.Sell) &&
                        (hasttoCheck & btype) == btype)
                    {
                        buildng.IsBought.SChanged += B_IsBought_SChanged;
                    }
                }
            }

            // With a bought Warehouse present, DefaultSellhouse ends up null, so GetState saves a
            // null DefaultSellhouseId.
            var warehose = _boughtBuildings.Find(
                temp => temp.Type.Type == GameConstants.BuildingConstants.BuildingType.Warehouse);

            if (warehose != null)
                DefaultSellhouse = null;
        }
        
        /// <summary>
        /// Stays subscribed, so it runs on every later IsBought change, but it only assigns while
        /// the matching default is still null. Sell is checked first; a sender has one type, so at
        /// most one branch applies.
        /// </summary>
        private void B_IsBought_SChanged(IBuildingController sender)
        {
            if (DefaultSellhouse == null &&
                sender.Type.Type == GameConstants.BuildingConstants.BuildingType.Sell)
            {
                DefaultSellhouse = ((ISellHouseBehaviour)sender.Behaviour);
            }
            else if (DefaultGrowhouse == null &&
                sender.Type.Type == GameConstants.BuildingConstants.BuildingType.Manufacture)
            {
                DefaultGrowhouse = ((IGrowHouseBehaviour)sender.Behaviour);
            }
        }

        /// <summary>
        /// Detaches the level binding, deinitialises deliveries and every building, then empties
        /// _buildings.
        /// </summary>
        public void DeInit()
        {
            if (_userLevel != null)
            {
                _userLevel.Detach(OnUserLevelChanged);
                _userLevel = null;
            }

            _deliveryController.DeInit();

            foreach (var building in _buildings)
            {
                building.DeInit();
            }
            _buildings.Clear();
        }

        /// <summary>
        /// Only buildings accepted by IsSavebleBuilding are stored. Each default is saved as its
        /// behaviour's Building.Id, or null when unset.
        /// </summary>
        public CityState GetState()
        {
            return new CityState
            {
                BuildingStates = _buildings.AsReadonly().Where(IsSavebleBuilding).Select(b => b.GetState()).ToList(),
                Delivery = _deliveryController.GetState(),
                DefaultSellhouseId = DefaultSellhouse != null ? DefaultSellhouse.Building.Id : null,
                DefaultGrowhouseId = DefaultGrowhouse != null ? DefaultGrowhouse.Building.Id : null
            };
        }

        /// <summary>
        /// Order: record the interior, switch the city look, switch the building look, then reapply
        /// camera interactivity from the game's IsInteractive value.
        /// </summary>
        public void ShowInsideLook(IBuildingController building)
        {
            _currentInterior.Set(building, false);
            _look.Set(LocationStates.Interrior, false);
            building.Look.Set(GameConstants.BuildingConstants.BuildingLook.Inside, false);
            Game.Controller.Camera.SetCameraInteractive(Game.Controller.IsInteractive.Value);
        }

        /// <summary>
        /// The previous interior building is returned to its Outside look before the reference is
        /// cleared.
        /// </summary>
        public void ShowOutsideLook()
        {
            if (_currentInterior.Value != null)
            {
                _currentInterior.Value.Look.Set(GameConstants.BuildingConstants.BuildingLook.Outside, false);
            }

            _currentInterior.Set(null, false);
            _look.Set(LocationStates.Map, false);

            Game.Controller.Camera.SetCameraInteractive(Game.Controller.IsInteractive.Value);
        }

        public IBuildingController GetBuilding(string id)
        {
            return _buildings.AsReadonly().Find(b => b.Id == id);
        }

        public IBuildingController GetBuildingInInside()
        {
            return _buildings.AsReadonly().Find(b => b.Look == GameConstants.BuildingConstants.BuildingLook.Inside);
        }

        public void Pause()
        {
            foreach (var building in _buildings)
            {
                building.Pause();
            }
        }

        public void Resume()
        {
            foreach (var building in _buildings)
            {
                building.Resume();
            }
        }

        /// <summary>
        /// A building is saved if it is bought, is a Hospital or Jail, or is unlocked, not locked
        /// by type and not purchasable (&amp;&amp; binds before ||). For example, an unlocked,
        /// non-purchasable building is saved, while an unbought purchasable one is not.
        /// </summary>
        private bool IsSavebleBuilding(BuildingController building)
        {
            return building.IsBought.Value ||
                building.Type.Type == GameConstants.BuildingConstants.BuildingType.Hospital ||
                building.Type.Type == GameConstants.BuildingConstants.BuildingType.Jail ||
                !building.IsLocked.Value && !building.IsLockedByType && !building.Type.CanBeBought;
        }

        /// <summary>
        /// Every building, bought or not, is offered the new level.
        /// </summary>
        private void OnUserLevelChanged(int level)
        {
            for (int i = 0; i < _buildings.Count; i++)
            {
                _buildings[i].TryUnlock(level);
            }
        }
        
        public void RegisterForRestore(DeliverySystem.IRestoreableHarvestDelivery tokenState)
        {
            if (_deliveriesToRestore == null)
            {
                _deliveriesToRestore = new List<DeliverySystem.IRestoreableHarvestDelivery>();
            }
            
            _deliveriesToRestore.Add(tokenState);
        }

        /// <summary>
        /// Returns the behaviour of the first Hospital in list order; the as cast yields null if
        /// that behaviour is not a HospitalBehaviourController.
        /// </summary>
        public HospitalBehaviourController FindLessLoadedHospital()
        {
            return _buildings.AsReadonly().First(b => b.Type.Type == GameConstants.BuildingConstants.BuildingType.Hospital).Behaviour as
                HospitalBehaviourController;
        }

        /// <summary>
        /// Same lookup for the first Jail, cast to PoliceBehaviourController.
        /// </summary>
        public PoliceBehaviourController FindLessLoadedJail()
        {
            return _buildings.AsReadonly().First(b => b.Type.Type == GameConstants.BuildingConstants.BuildingType.Jail).Behaviour as
                PoliceBehaviourController;
        }

        /// <summary>
        /// Each queued delivery is asked to restore itself once. A null token is logged as an error
        /// and the loop continues; the queue is cleared afterwards.
        /// </summary>
        private void RestoreDeliveries()
        {
            if (_deliveriesToRestore == null || _deliveriesToRestore.Count == 0)
            {
                return;
            }
            
            for (int i = 0; i < _deliveriesToRestore.Count; ++i)
            {
                DeliverySystem.IRestoreableHarvestDelivery delivery = _deliveriesToRestore[i];
                DeliverySystem.HarvestDeliveryToken newToken = delivery.RestoreHarvestDelivery();

                if (newToken == null)
                {
                    Logger.Error.Log(this, "Failed to restore delivery process.");
                }
            }
            
            _deliveriesToRestore.Clear();
        }

        /// <summary>
        /// Unsubscribes first, so a building is added to _boughtBuildings at most once. The cast is
        /// needed because the list stores the concrete type.
        /// </summary>
        void OnBuildingBought(IBuildingController building)
        {
            building.IsBought.SChanged -= OnBuildingBought;
            _boughtBuildings.Add((BuildingController)building);
        }
    }
}
