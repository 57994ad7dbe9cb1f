/*
 * Drives one plant's growth with a SystemDateTimer whose progress, from 0 to 1, is the plant's
 * total growth. Each timer tick goes through GameTimer_OnTimeChanged, which maps total progress to
 * a growth state using the planting controller's per-state scales, updates the exposed properties,
 * and calls SetState whenever the state changes. Reaching the last state, or the timer running
 * out, calls StopGrow. Durations are the strain's grow time passed through the grow-speed buff,
 * and a buff change restarts the timer at the same fraction done. Snapshots record when they were
 * written, so a restore can add the growth made in the meantime.
 */
using System;
using System.Collections.Generic;
using GameConstants;
using UnityEngine;

namespace PlantsModels
{
    public class PlantGrowController : IDeInitializable, IPausable, IPlantGrowController, IStateOwner<PlantState>, IController<PlantState, IPlant, Buffs, IPlantingController>
    {
        /// <summary>
        /// Total growth progress as a fraction in [0, 1]; StopGrow resets it to 0.
        /// </summary>
        private readonly FloatProperty  _growProgress = new FloatProperty();
        private readonly Property<Plant.GrowthStates> _state = new Property<Plant.GrowthStates>();
        private readonly FloatProperty _growStateDuration = new FloatProperty();
        /// <summary>
        /// Progress within the current state, as a fraction of that state's span.
        /// </summary>
        private readonly FloatProperty _growStateProgress = new FloatProperty();
        private readonly BoolProperty _isPaused = new BoolProperty();
        private readonly BoolProperty _growCompleted = new BoolProperty();
        private readonly TimeSpanProperty _remainingTime = new TimeSpanProperty();
        
        readonly SystemDateTimer _gameTimer = new SystemDateTimer();
        /// <summary>
        /// Backing delegate for TargetTimeChanged, raised whenever the timer starts or stops.
        /// </summary>
        event Action<SystemDateTimer> _timerTimeChanged; 

        /// <summary>
        /// The last value in this list is treated as the final growth state.
        /// </summary>
        private static readonly Plant.GrowthStates[] GrowStates = (Plant.GrowthStates[]) Enum.GetValues(typeof (Plant.GrowthStates));
       
        private IPlant _plant;
        private GrowingState _growingState;
        private Buffs _buffs;
        public event Action<Plant.GrowthStates> StateChanged;
        
        /// <summary>
        /// Adding a handler raises the event at once with the current timer, so a new subscriber
        /// sees the current timer immediately. This invokes every attached handler, not only the
        /// new one.
        /// </summary>
        public event Action<SystemDateTimer> TargetTimeChanged
        {
            add
            {
                _timerTimeChanged += value;
                _timerTimeChanged(_gameTimer);
            }
            remove { _timerTimeChanged -= value; }
        }
        
        private IPlantingController _plantingController;
        /// <summary>
        /// Fraction of the total grow time given to each growth state; StartGrow rereads it from
        /// the planting controller.
        /// </summary>
        private Dictionary<Plant.GrowthStates, float> _periodsScales;
        /// <summary>
        /// Strain grow time in seconds, before buffs.
        /// </summary>
        private float _totalGrowTime;

        public IPlant Plant { get { return _plant; } }
        public IReadOnlyProperty<Plant.GrowthStates> State { get { return _state; } }
        public IReadOnlyProperty<float> GrowStateProgress { get { return _growStateProgress; } }
        public IReadOnlyProperty<float> GrowStateDuration { get { return _growStateDuration; } }
        public IReadOnlyProperty<bool> IsPaused { get { return _isPaused; } }
        public IReadOnlyProperty<bool> GrowCompleted { get { return _growCompleted; } }
        public IReadOnlyProperty<TimeSpan> RemainingTime { get { return _remainingTime; } }
        public IReadOnlyProperty<float> GrowProgress { get { return _growProgress; } }

       
        
        /// <summary>
        /// Starts a new plant from zero progress.
        /// </summary>
        public static PlantGrowController Create(IPlant plant, Buffs buffs, IPlantingController plantingController)
        {
            var instance = new PlantGrowController();
            instance.Init(plant, buffs, plantingController);
            return instance;
        }

        /// <summary>
        /// Restores a plant from a snapshot.
        /// </summary>
        public static PlantGrowController Create(PlantState state, IPlant plant, Buffs buffs, IPlantingController plantingController)
        {
            var instance = new PlantGrowController();
            instance.Init(state, plant, buffs, plantingController);
            return instance;
        }
        
        /// <summary>
        /// Restore path: stores the dependencies, listens to buff changes when buffs are given, and
        /// then applies the snapshot.
        /// </summary>
        public void Init(PlantState state, IPlant plant, Buffs buffs, IPlantingController plantingController)
        {
            _plant = plant;
            _plantingController = plantingController;
            _periodsScales = _plantingController.PlantGrowPeriods;
            _buffs = buffs;
            
            if (_buffs != null)
            {
                _buffs.Changed += Buffs_OnChanged;
            }
            
            SetPlantState(state);
        }

        /// <summary>
        /// New-plant path: the same wiring as the restore overload, then growth starts from zero.
        /// </summary>
        void Init(IPlant plant, Buffs buffs,  IPlantingController plantingController)
        {
            _plant = plant;
            _plantingController = plantingController;
            _periodsScales = _plantingController.PlantGrowPeriods;
            _buffs = buffs;

            if (_buffs != null)
            {
                _buffs.Changed += Buffs_OnChanged;
            }
            
            StartGrow();
        }

        /// <summary>
        /// Stops reacting to buff changes; the timer is left as it is.
        /// </summary>
        public void DeInit()
        {
            if (_buffs != null)
            {
                _buffs.Changed -= Buffs_OnChanged;
            }
        }

        /// <summary>
        /// Rebuilds the live state from a snapshot, according to its growing state. A growing plant
        /// also gains the progress earned since the snapshot was written. Example: grow time 600 s
        /// with no buff, saved progress 0.5 and 150 s elapsed gives 0.5 + 0.25 = 0.75. A paused
        /// plant restarts at its saved progress, with no elapsed time added, and is paused again. A
        /// grown plant gets zero remaining time and goes straight to Ripe.
        /// </summary>
        void SetPlantState(PlantState state)
        {
            _growingState = state.GrowingState;
            _growProgress.Set(state.Progress, false);
            if (_growingState == GrowingState.Growing)
            {            
                var progressByPassedTime = GetTotalProgressByPassedTime((float)(SystemDateTimer.CurrentDateTime - state.WroteTime).TotalSeconds);
                // Clamping keeps a long absence from pushing progress past 1. At exactly 1,
                // StartGrow lands on the last state and stops growth.
                _growProgress.Set(Mathf.Clamp(_growProgress + progressByPassedTime, 0, 1), false);
                StartGrow(_growProgress);
            }
            else
            {
                if (_growingState == GrowingState.Pausing)
                {
                    _growProgress.Set(Mathf.Clamp(_growProgress, 0, 1), false);
                    StartGrow(_growProgress);
                    Pause();
                }
                if (_growingState == GrowingState.HasGrown)
                {
                    _remainingTime.Set(new TimeSpan(0, 0, 0), false);
                    SetState(GameConstants.Plant.GrowthStates.Ripe);
                }
            }
        }

        /// <summary>
        /// WroteTime is stamped with the current time so that SetPlantState can work out the
        /// elapsed time on restore.
        /// </summary>
        public PlantState GetState()
        {
            return new PlantState
            {
                WroteTime = SystemDateTimer.CurrentDateTime,
                StrainName = _plant.Strain.StrainName,
                GrowingState = _growingState,
                Progress = _growProgress,
            };
        }
        
        /// <summary>
        /// Restarts the timer with the rebuffed duration at the same fraction done. Example: 40% of
        /// 600 s, rebuffed to 300 s, restarts at 120 s of 300. A timer that is not running counts
        /// as fully done, and a paused one stays paused.
        /// </summary>
        void Buffs_OnChanged()
        {
            var paused = _gameTimer.IsPaused;
            var progress = _gameTimer.IsRunning ? _gameTimer.Progress : 1.0f;
            var growTime = GetActualGrowDuration(_plant.Strain.GrowTime);
            
            StopTimer();
            StartTimer(growTime, growTime * progress);
            if (paused)
            {
                _gameTimer.Pause();
            }
        }
        
        /// <summary>
        /// Clears completion, reloads the period scales and grow time, and starts the timer already
        /// advanced by the given fraction. Example: an actual duration of 600 s and initial
        /// progress 0.75 start the timer at 450 s, with 150 s left. The state is set last, so
        /// starting at the final state stops growth at once.
        /// </summary>
        private void StartGrow(float initialProgress = 0)
        {
            _growCompleted.Set(false, false);
            _growProgress.Set(initialProgress, false);
            
            _periodsScales = _plantingController.PlantGrowPeriods;
            _totalGrowTime = _plant.Strain.GrowTime;
            _growingState = GrowingState.Growing;

            var actualGrowTime = GetActualGrowDuration(_totalGrowTime);
            StartTimer(actualGrowTime, actualGrowTime * initialProgress);

            // The int cast truncates remaining time to whole seconds.
            _remainingTime.Set(new TimeSpan(0, 0, (int) _gameTimer.RemainingTimeSeconds), false);
            
            var state = GetStateByTotalProgress(_growProgress);
            _growStateProgress.Set(GetStateProgress(state, _growProgress), false);
            SetState(state);
            
        }

        /// <summary>
        /// Ends growth: the timer stops, the state becomes Ripe, total progress drops back to 0,
        /// and GrowCompleted turns true.
        /// </summary>
        private void StopGrow()
        {
            StopTimer();
            _state.Set(GameConstants.Plant.GrowthStates.Ripe, false);
            _growProgress.Set(0f, false);
            _growingState = GrowingState.HasGrown;
            _growCompleted.Set(true, false);
        }

        /// <summary>
        /// A running timer is stopped first. StopTimer also detaches the handlers, so the two
        /// subscriptions below are not doubled on a restart. initialTime lets the timer begin part
        /// way through, and TargetTimeChanged listeners hear about the new timer afterwards.
        /// </summary>
        void StartTimer(float time, float initialTime = 0f)
        {
            if (_gameTimer.IsRunning)
            {
                StopTimer();
            }
            _gameTimer.OnTimerEnded += GameTimer_OnTimerEnded;
            _gameTimer.OnTimeChanged += GameTimer_OnTimeChanged;
            _gameTimer.Start(time, initialTime);
            if (_timerTimeChanged != null)
            {
                _timerTimeChanged(_gameTimer);
            }
        }

        /// <summary>
        /// Listeners are notified even when no timer was running, and the timer handlers are
        /// detached in every case.
        /// </summary>
        void StopTimer()
        {
            if (_gameTimer.IsRunning)
            {
                _gameTimer.Stop();
            }
            if (_timerTimeChanged != null)
            {
                _timerTimeChanged(_gameTimer);
            }
            _gameTimer.OnTimerEnded -= GameTimer_OnTimerEnded;
            _gameTimer.OnTimeChanged -= GameTimer_OnTimeChanged;
        }

        /// <summary>
        /// The state and its buffed span are stored before StateChanged fires, so handlers read
        /// current values. Entering the last growth state ends growth.
        /// </summary>
        void SetState(Plant.GrowthStates state)
        {
            var growPeriod = GetGrowPeriodActualDuration(state);
                
            _state.Set(state, false);
            _growStateDuration.Set(growPeriod, false);
            
            if (StateChanged != null)
            {
                StateChanged(state);
            }
            
            if (state == GrowStates[GrowStates.Length -1])
            {
                StopGrow();
            }
        }

        /// <summary>
        /// Per-tick update: remaining time and total progress are taken from the timer, then the
        /// state is recomputed. SetState runs only when the state changes, so StateChanged fires
        /// once per transition.
        /// </summary>
        void GameTimer_OnTimeChanged(float time)
        {
            _remainingTime.Set(new TimeSpan(0, 0, (int) _gameTimer.RemainingTimeSeconds), false);
            _growProgress.Set(_gameTimer.Progress, false);

            var stateByTotalProgress = GetStateByTotalProgress(_growProgress);
            _growStateProgress.Set(GetStateProgress(stateByTotalProgress, _growProgress), false);
            
            if (stateByTotalProgress != _state)
            {
                SetState(stateByTotalProgress);
            }
        }

        /// <summary>
        /// When the timer ends, growth finishes even if the progress mapping had not yet reached
        /// the last state.
        /// </summary>
        void GameTimer_OnTimerEnded()
        {
            StopGrow();
        }

        /// <summary>
        /// Span of one state: its scale times the strain grow time, then adjusted by the grow-speed
        /// buff.
        /// </summary>
        float GetGrowPeriodActualDuration(Plant.GrowthStates growthState)
        {
            return GetActualGrowDuration(_periodsScales[growthState] * _totalGrowTime);
        }

        /// <summary>
        /// The buff works on speed rather than on time. The duration is turned into a rate of 1 /
        /// duration, Item_GrowSpeedBuff modifies that rate, and the result is inverted back.
        /// Example: 600 s is a rate of 1/600; if the buff doubles it to 1/300, the duration becomes
        /// 300 s. When the buff does not apply, the duration comes back unchanged; a duration of 0
        /// or less starts from a rate of 1.
        /// </summary>
        private float GetActualGrowDuration(float initialDuration)
        {
            var multiplierByBuff = initialDuration <= 0 ? 1 : 1f / initialDuration;
            var actualDuration = initialDuration;
                
            if (_buffs != null)
            {
                if (_buffs.TryAffectValue(BuffTypes.Item_GrowSpeedBuff, ref multiplierByBuff, true))
                {
                    actualDuration = 1f / multiplierByBuff;
                }
            }
            return actualDuration;
        }

        /// <summary>
        /// Walks the running total of the scales and returns the first state whose total reaches
        /// the progress, so a boundary belongs to the earlier state. Example with scales 0.2, 0.3
        /// and 0.5: progress 0.2 gives the first state and 0.35 the second. Progress of exactly 1,
        /// or beyond the sum of the scales, gives the last state.
        /// </summary>
        Plant.GrowthStates GetStateByTotalProgress(float progress)
        {
            if (progress == 1)
            {
                return GrowStates[GrowStates.Length - 1];
            }
            var sum = 0f;
            for (var i = 0; i < GrowStates.Length; i++)
            {
                sum += _periodsScales[GrowStates[i]];
                if (progress <= sum)
                {                    
                    return GrowStates[i];
                }
            }

            return GrowStates[GrowStates.Length -1];
        }

        /// <summary>
        /// Subtracts the scales of the earlier states and divides by this state's scale, clamped to
        /// [0, 1]. Example with scales 0.2, 0.3 and 0.5: total 0.35 in the second state gives (0.35
        /// - 0.2) / 0.3 = 0.5. Progress at or before the state's start gives 0.
        /// </summary>
        float GetStateProgress(Plant.GrowthStates growthState, float totalProgress)
        {
            var compareTrash = 0f;
            var i = 0;  
            while (GrowStates[i] != growthState)
            {
                compareTrash += _periodsScales[GrowStates[i]];
                i++;
            }
            if (totalProgress <= compareTrash)
            {
                return 0;
            }
            return Mathf.Clamp((totalProgress - compareTrash) / _periodsScales[growthState], 0, 1);
        }

        /// <summary>
        /// Converts elapsed seconds into a fraction of the buffed total grow time. The result can
        /// exceed 1; the caller clamps it.
        /// </summary>
        private float GetTotalProgressByPassedTime(float time)
        {
            var growTime = _plant.Strain.GrowTime;

            return  time / GetActualGrowDuration(growTime);
        }

        /// <summary>
        /// Pauses the timer if it is running and marks the plant as Pausing. GetState saves that
        /// flag, so a restore keeps the plant paused.
        /// </summary>
        public void Pause()
        {
            if (_gameTimer.IsRunning)
            {
                _gameTimer.Pause();
            }
            _growingState = GrowingState.Pausing;
            Logger.Info.Log(this, "PauseGrow - OK");
            _isPaused.Set(true, false);        
        }

        /// <summary>
        /// Resumes a paused timer and marks the plant as Growing again.
        /// </summary>
        public void Resume()
        {
            if(_gameTimer.IsPaused)
            {
                _gameTimer.Resume();
            }
            _growingState = GrowingState.Growing;
            Logger.Info.Log(this, "UnpauseGrow - OK");
            _isPaused.Set(false, false);
        }
    }
}
