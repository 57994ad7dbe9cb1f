/*
 * Models one planted crop: a grow controller advances growth on a timer, and this class adds
 * watering, yield and buff logic on top of it. A plant is built by one of two factories, which
 * either restore it from a saved PlantState or start it fresh from a strain. Both resolve the
 * planting controller, copy the building buffs into the plant's own buffs, create the grow
 * controller, and then set up watering and yield, in that order. The successful count is the
 * strain's value passed through buffs, plus one bonus per watered state. When growth completes,
 * yield is set from that count and harvesting draws it down. GetState writes the watering and
 * yield data into the grow controller's snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameConstants;
using Core.Messaging;

namespace PlantsModels
{
    public class PlantEntity : IDisposable, IDeInitializable, IPausable, IPlant, IStateOwner<PlantState>, IController<PlantState, IReadOnlyBuffs>
    {
        /// <summary>
        /// Splits a total grow time into consecutive spans, one per growth state, using a
        /// coefficient per state. GrowStates is the outer class's cached enum list, so the spans
        /// follow the order Enum.GetValues returns.
        /// </summary>
        public class GrowPeriods
        {
            private readonly Dictionary<Plant.GrowthStates, float> _map;
            
            /// <summary>
            /// Indexed in parallel with GrowStates; both arrays stay null until Init runs.
            /// </summary>
            float[] _stateStartTime;
            float[] _periods;
            
            public GrowPeriods(Dictionary<Plant.GrowthStates, float> map)
            {
                _map = map;
            }

            public GrowPeriods()
                : this(new Dictionary<Plant.GrowthStates, float>())
            {
            }

            public float TotalTime { get; private set; }
            

            /// <summary>
            /// Reads a coefficient for every growth state, so the map needs a key for each one or
            /// the Dictionary indexer throws. Each start time is the sum of the spans before it.
            /// Example: a total of 100 with coefficients 0.2, 0.3 and 0.5 gives spans 20, 30 and 50
            /// and start times 0, 20 and 50.
            /// </summary>
            public void Init(float totalTime, DateTime startTime)
            {
                TotalTime = totalTime;

                _stateStartTime = new float[GrowStates.Length];
                _periods = new float[GrowStates.Length];
                
                var startTimeOffset = 0f;
                for (var i = 0; i < GrowStates.Length; i++)
                {
                    var state = GrowStates[i];
                    var coef = _map[state];
                    var growPeriod = totalTime * coef;
                    _periods[i] = growPeriod;
                    _stateStartTime[i] = startTimeOffset;
                    startTimeOffset += growPeriod;
                }
            }

            /// <summary>
            /// Linear search for the state's index in GrowStates. Before Init runs, it logs a
            /// warning and returns 0.
            /// </summary>
            public float GetStateDuration(Plant.GrowthStates state)
            {
                if (_periods != null)
                {
                    for (var i = 0; i < GrowStates.Length; i++)
                    {
                        if (GrowStates[i] == state)
                        {
                            return _periods[i];
                        }
                    }
                }

                Logger.Warning.Log(this, "No state duration for state = " + state);
                return 0f;
            }
            
            /// <summary>
            /// Same lookup as GetStateDuration, but returns the offset from growth start at which
            /// the state begins, or 0 with a warning before Init.
            /// </summary>
            public float GetStateStartTime(Plant.GrowthStates state)
            {
                if (_stateStartTime != null)
                {
                    for (var i = 0; i < GrowStates.Length; i++)
                    {
                        if (GrowStates[i] == state)
                        {
                            return _stateStartTime[i];
                        }
                    }
                }

                Logger.Warning.Log(this, "No state StartTime for state = " + state);
                return 0f;
            }
        }

        /// <summary>
        /// Amount still left to harvest.
        /// </summary>
        private readonly IntProperty _yield = new IntProperty();
        //spawned at StrainSuccesful, increased by additional WateringSuccBonus
        private readonly IntProperty _successful = new IntProperty();
        /// <summary>
        /// Opened by the grow-progress handler near the end of each unwatered state, and closed
        /// again by a successful watering.
        /// </summary>
        private readonly BoolProperty _wateringActive = new BoolProperty();
        private readonly IntProperty _wateringsCount = new IntProperty();
        private readonly Buffs _buffs = new Buffs();

        /// <summary>
        /// Enum values are cached once; GrowPeriods reads this list too.
        /// </summary>
        private static readonly Plant.GrowthStates[] GrowStates = (Plant.GrowthStates[]) Enum.GetValues(typeof (Plant.GrowthStates));
        private HashSet<Plant.GrowthStates> _wateredStates; // states than watered at current growth period
        private readonly BoolProperty _isPaused = new BoolProperty();

        private PlantEntity()
        {
        }

        /// <summary>
        /// True only once growth has finished and some yield is left.
        /// </summary>
        public bool CanHarvest
        {
            get { return GrowController.GrowCompleted.Value && _yield.Value > 0; }
        }

        /// <summary>
        /// Hands out at most amount units and keeps the rest. Example with a yield of 5: asking for
        /// 3 returns 3 and leaves 2, while asking for 8 returns 5 and leaves 0. Returns 0 while the
        /// plant cannot be harvested.
        /// </summary>
        public int Harvest(int amount)
        {
            if (!CanHarvest)
            {
                return 0;
            }

            var extractedAmount = _yield.Value;
            
            if (extractedAmount <= amount)
            {
                _yield.Set(0, false);
                return extractedAmount;
            }
            _yield.Set(extractedAmount - amount, false);
            return amount;
        }

        /// <summary>
        /// Resets yield to the current successful count, which discards any partial harvest. It
        /// runs only at init, before a saved yield is restored, and when growth completion
        /// changes.
        /// </summary>
        void UpdateYield()
        {
            _yield.Set(_successful.Value, false);
        }

        /// <summary>
        /// Waters at most once per growth state, and only while the watering window is open. On
        /// success it adds that state's bonus to the successful count, counts the watering and
        /// posts a WateringBonusMessage on the global bus. It also closes the window, so a second
        /// call in the same state fails.
        /// </summary>
        public bool DoWatering()
        {
            if (!_wateringActive.Value)
            {
                return false;
            }
            var state = GrowController.State.Value;
            if (_wateredStates.Contains(state))
            {
                return false;
            }

            AddBonusForState(state);
            _wateringsCount.Add(1);
            _wateringActive.Set(false, false);
            Messaging.GlobalMessageBus.Post(this, new WateringBonusMessage(Strain.StrainName));
            return true;
        }

        /// <summary>
        /// Overrides the successful count directly. The next change to the plant's buffs recomputes
        /// the count from the strain and the watered states, replacing this value.
        /// </summary>
        public void SetSuccessful(int count)
        {
            _successful.Set(count, true);
        }

        public PlantStrain Strain { get; private set; }
        
        public DateTime GrowStartTime { get; private set; }
        public IReadOnlyBuffs Buffs { get { return _buffs; } }
        public IReadOnlyProperty<int> Succesful { get { return _successful; } }
        public IReadOnlyProperty<bool> WateringPeriodActive { get { return _wateringActive; } }
        public IReadOnlyProperty<int> WateringsCount { get { return _wateringsCount; } }
        public IReadOnlyProperty<bool> IsPaused { get { return _isPaused; } }
        public IPlantGrowController GrowController { get; private set; }

        /// <summary>
        /// Records the state as watered and adds that state's entry from
        /// Watering.WateringSuccesfullBonus to the successful count.
        /// </summary>
        void AddBonusForState(Plant.GrowthStates state)
        {
            var addingBonus = Watering.WateringSuccesfullBonus[state];
            _wateredStates.Add(state);
            _successful.Add(addingBonus);
        }
        
        /// <summary>
        /// Must run after GrowController exists, because it subscribes to that controller's
        /// per-state progress. Saved states collapse into a set, so a duplicated entry earns its
        /// bonus only once. The base value is recomputed first because UpdateSuccessfulBuffs
        /// overwrites the successful count; the saved bonuses are added on top afterwards.
        /// </summary>
        void InitWatering(List<Plant.GrowthStates> wateredStates)
        {
            GrowController.GrowStateProgress.ValueChanged += OnGrowStateProgressChanged;
            _wateredStates = wateredStates == null
                ? new HashSet<Plant.GrowthStates>()
                : new HashSet<Plant.GrowthStates>(wateredStates);

            UpdateSuccessfulBuffs();
            foreach (var state in _wateredStates)
            {
                AddBonusForState(state);
            }
            // The watering count equals the number of distinct watered states.
            _wateringsCount.Set(_wateredStates.Count, false);
        }
        /// <summary>
        /// Takes the strain's base successful value, lets the building successful-bonus buff modify
        /// it, and truncates the result to int (7.9 becomes 7). Watering bonuses are dropped here,
        /// so the caller must add them back.
        /// </summary>
        private void UpdateSuccessfulBuffs()
        {
            var successful = (float)Strain.Successful;
            _buffs.TryAffectValue(BuffTypes.Building_SuccesfulBonus, ref successful,false);
            _successful.Set((int)successful, false);
        }

        /// <summary>
        /// Runs on every change of the current state's progress and opens or closes the watering
        /// window.
        /// </summary>
        void OnGrowStateProgressChanged(float progress)
        {
            var isWateringPeriod = CalculateIsWateringPeriod(progress);
            _wateringActive.Set(isWateringPeriod, false);
        }

        /// <summary>
        /// Watering is open only while all of these hold: growth is unfinished, state progress is
        /// in [0, 1), the current state has not been watered, and the planting controller defines a
        /// watering period for that state. The period is the final fraction of the state in which
        /// watering is allowed. Example with a period of 0.25: progress 0.8 leaves 0.2, so the
        /// window is open; progress 0.7 leaves 0.3, so it is closed.
        /// </summary>
        bool CalculateIsWateringPeriod(float stateProgress)
        {
            if (GrowController.GrowCompleted.Value)
            {
                return false;
            }
            
            if (stateProgress < 0 || stateProgress >= 1.0f)
            {
                return false;
            }
            var currentState = GrowController.State.Value;
          
            if (_wateredStates.Contains(currentState))
            {
                return false;
            }
            var periodsDictionary = _controller.PlantWateringPeriods;

            float wateringPeriod;
            if (!periodsDictionary.TryGetValue(currentState, out wateringPeriod))
            {
                return false;
            }

            var isActive = wateringPeriod >= 1.0f - stateProgress;
            
            return isActive;
        }


        /// <summary>
        /// Resolved in Init(); the restore overload needs it for the strain lookup, and both
        /// overloads pass it to the grow controller.
        /// </summary>
        private IPlantingController _controller;

        /// <summary>
        /// Restores a plant from a saved snapshot.
        /// </summary>
        public static PlantEntity Create(PlantState state, IReadOnlyBuffs buffs)
        {
            var instance = new PlantEntity();
            instance.Init(state, buffs);
            return instance;
        }

        /// <summary>
        /// Starts a fresh plant of the given strain from zero progress.
        /// </summary>
        public static PlantEntity Create(PlantStrain strain, IReadOnlyBuffs buffs)
        {
            var instance = new PlantEntity();
            instance.Init(strain, buffs);
            return instance;
        }

        /// <summary>
        /// Source of the building-wide buffs, which are mirrored into _buffs until growth
        /// completes.
        /// </summary>
        private IReadOnlyBuffs _buildingBuffs;

        /// <summary>
        /// Init() comes first because the strain lookup needs the planting controller. Removing the
        /// handler before adding it keeps a repeated Init from subscribing twice.
        /// </summary>
        public void Init(PlantState state, IReadOnlyBuffs buffs)
        {
            Init();
            
            Strain = _controller.GetStrain(state.StrainName);
            _buildingBuffs = buffs;
            _buildingBuffs.Changed -= OnBuildingBuffsChanged;
            _buildingBuffs.Changed += OnBuildingBuffsChanged;
            _buffs.Update(_buildingBuffs, true);
            
            GrowController = PlantGrowController.Create(state, this, _buffs, _controller);
            GrowController.GrowCompleted.ValueChanged += OnGrowCompletedChanged;
            
            InitWatering(state.WateredStates);

            UpdateYield();
            if (state.Yield.HasValue)
            {
                _yield.Set(state.Yield.Value, false);
            }
        }
        
        /// <summary>
        /// Here the building buffs are copied into _buffs before Init() attaches OnBuffsChanged.
        /// GrowStartTime uses local DateTime.Now.
        /// </summary>
        public void Init(PlantStrain strain, IReadOnlyBuffs buffs)
        {
            _buildingBuffs = buffs;
            _buildingBuffs.Changed -= OnBuildingBuffsChanged;
            _buildingBuffs.Changed += OnBuildingBuffsChanged;
            _buffs.Update(_buildingBuffs, true);
            
            Init();
            Strain = strain;
            GrowStartTime =  DateTime.Now;
            
            GrowController = PlantGrowController.Create(this, _buffs, _controller);
            GrowController.GrowCompleted.ValueChanged += OnGrowCompletedChanged;
            
            InitWatering(null);
            
            UpdateYield();
        }
        
        /// <summary>
        /// Shared by both Init overloads: resolves the planting controller through the dependency
        /// resolver and starts listening to this plant's own buffs.
        /// </summary>
        private void Init()
        {
            _controller = DependecyInjection.DependencyResolver<IPlantingController>.Resolve();
            _buffs.Changed += OnBuffsChanged;
        }

        /// <summary>
        /// Detaches the buff and completion handlers that Init added.
        /// </summary>
        public void DeInit()
        {
            _buildingBuffs.Changed -= OnBuildingBuffsChanged;
            _buffs.Changed -= OnBuffsChanged;
            GrowController.GrowCompleted.ValueChanged -= OnGrowCompletedChanged;
        }

        /// <summary>
        /// Adds the watered states to the controller snapshot so that a restore reapplies their
        /// bonuses, and the yield left on a ripe plant so that a partial harvest is kept.
        /// </summary>
        public PlantState GetState()
        {
            var state = GrowController.GetState();
            state.WateredStates = _wateredStates.ToList();
            state.Yield = GrowController.GrowCompleted.Value ? _yield.Value : (int?)null;
            return state;
        }

        /// <summary>
        /// Rebuilds the successful count from scratch and re-adds one bonus per watered state,
        /// since UpdateSuccessfulBuffs drops them. If buffs change before InitWatering has run,
        /// _wateredStates is still null and only the base value is set.
        /// </summary>
        void OnBuffsChanged()
        {
            UpdateSuccessfulBuffs();
            if (_wateredStates != null)
            {
                foreach (var state in _wateredStates)
                {
                    _successful.Add(Watering.WateringSuccesfullBonus[state]);
                }
            }
        }

        /// <summary>
        /// Copies the current building buffs into the plant's own buffs; listeners on
        /// _buffs.Changed take it from there.
        /// </summary>
        void OnBuildingBuffsChanged()
        {
            _buffs.Update(_buildingBuffs, true);
        }
        

        /// <summary>
        /// Once growth completes, the plant stops following building buffs, so its buffed values
        /// stay as they were when it ripened.
        /// </summary>
        void OnGrowCompletedChanged(bool b)
        {
            if (b)
            {
                _buildingBuffs.Changed -= OnBuildingBuffsChanged;
            }
            UpdateYield();
        }

        /// <summary>
        /// Pausing and resuming are delegated to the grow controller, which owns the timer.
        /// </summary>
        public void Pause()
        {
            GrowController.Pause();
        }

        public void Resume()
        {
            GrowController.Resume();
        }

        /// <summary>
        /// Only detaches the building-buffs handler; DeInit removes the others.
        /// </summary>
        public void Dispose()
        {
            _buildingBuffs.Changed -= OnBuildingBuffsChanged;
        }
    }
}
