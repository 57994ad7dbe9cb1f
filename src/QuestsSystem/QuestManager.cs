/*
 * Keeps the player's active quests, at most MaxQuestsCount of them, and refills free slots from
 * the static prototypes. Init resolves an IQuestPrototypeValidator, builds the Generator, loads
 * the saved UserQuestsState into the inner State, then fills slots through UpdateQuestsState. Each
 * active Quest's Completed event goes to State.Quest_Completed, which removes skipped or closed
 * quests and advances series indices. It then raises QuestCompleted, so the manager can post
 * messages, apply the reward and refill. GetState returns a copy for saving. Init must run before
 * States or the other state properties are read, because the inner quest collection is built
 * there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using Core.Messaging;
using DependecyInjection;
using Toolbox.MiscTools;
using UnityEngine;

namespace QuestsSystem
{
    /// <summary>
    /// Quest Manager object is holds al current data about active quest of the player (only 3 simultaneously) and
    /// have methods for saving/loading current state
    /// Quest are generated when conditions for creating it fullfilled
    /// Quest Manager is subscribed for particular events by itself
    /// </summary>
    public class QuestManager : IDisposable, IDeInitializable, IStateOwner<UserQuestsState>, IDataOwner<QuestsStaticData>,
        IController<UserQuestsState, QuestsStaticData>, IQuestsController
    {
        /// <summary>
        /// Represents the factory for creating events processors
        /// </summary>
        public static class EventProcessorFactory
        {
            /// <summary>
            /// Registers new event processor type against quest params
            /// </summary>
            /// <typeparam name="TParam">The type of the parameter (the key)</typeparam>
            /// <typeparam name="TTarget">The type of the target events processor.</typeparam>
            public static void RegisterType<TParam, TTarget>()
                where TParam : IQuestConditionParameter<TParam>
                where TTarget : ParameterEventsProcessor<TParam>, new()
            {
                // The registration is stored in TypesFactory under TParam. The Quest<TParams>
                // constructor calls Create, so a processor type must be registered before quests
                // of that parameter type are created or loaded.
                TypesFactory<ParameterEventsProcessor<TParam>>.RegisterType<TParam, TTarget>();
            }

            /// <summary>
            /// Creates events processor by specified parameter type
            /// </summary>
            /// <typeparam name="TParam">The type of the parameter.</typeparam>
            public static ParameterEventsProcessor<TParam> Create<TParam>() where TParam : IQuestConditionParameter<TParam>
            {
                return TypesFactory<ParameterEventsProcessor<TParam>>.Create<TParam>();
            }
        }

        /// <summary>
        /// The generator for creating quests
        /// </summary>
        private class Generator
        {
            /// <summary>
            /// Set once in the constructor. A null validator would let every prototype pass the
            /// check in CreateQuest.
            /// </summary>
            IQuestPrototypeValidator _validator;
            public Generator(IQuestPrototypeValidator validator)
            {
                _validator = validator;
            }
            /// <summary>
            /// Keeps only prototypes whose TypeId is not active, is not in the skipped list, and
            /// passes the validator for its next series index, then picks one uniformly at random.
            /// Example: with prototypes A, B, C and D, where A is active and B was just skipped,
            /// only C and D remain and each is picked half the time. Returns null when nothing
            /// qualifies, or when CreateState returns null, for example when the next series index
            /// is past the end of the prototype's Series list.
            /// </summary>
            public Quest CreateQuest(QuestsStaticData staticData, State map)
            {
                Quest result = null;
                var filtered = new List<QuestPrototype>();
                for (int i = 0; i < staticData.Prototypes.Count; ++i)
                {
                    // if quest already open mark it not valid
                    var prototype = staticData.Prototypes[i];
                    if (map.IsQuestOpen(prototype.TypeId)) continue;
                    // if quest alreay skipped ignore it
                    if (map.IsQuestSkipped(prototype.TypeId)) continue;
                    // get next offset index in prototypes
                    var nextID = map.GetNextSeriesIndex(prototype.TypeId);
                    // if the quest does not satisfy the specified conditions mark it not valid
                    if (_validator != null && !_validator.IsValid(prototype, nextID)) continue;
                    // add prototype to valid list
                    filtered.Add(prototype);
                }
                // exit if no more prototypes
                if (filtered.Count == 0)
                    return null;
                // The int overload of Random.Range excludes its upper bound, so the index always
                // falls within 0 to Count-1.
                var random = filtered[UnityEngine.Random.Range(0, filtered.Count)];
                if (random != null)
                {
                    var nextID = map.GetNextSeriesIndex(random.TypeId);
                    result = random.CreateState(nextID);
                }
                return result;
            }
        }

        /// <summary>
        /// Just simple configuration object for the quests 
        /// </summary>
        public class Config
        {
            public Config()
            {

            }
        }

        /// <summary>
        /// Represent internal manager data. 
        /// It saves this quest state when skipped or completed, so next Quest with same type is started with appopriate reward
        /// </summary>
        private class State : IDisposable
        {
            #region Fields

            private DateTime _lastSkipTime;
            /// <summary>
            /// Current opened Quests 
            /// The key is TypeId
            /// The data is SeriesIndex
            /// </summary>
            private Dictionary<int, int> _typeIdToSeriesIndex;

            /// <summary>
            /// The list of quest, which were skipped the last time
            /// </summary>
            private List<int> _skippedQuests;

            private StatesCollection _states;
            private QuestsStaticData _staticData;

            private GameTimer _skipTimer;
            /// <summary>
            /// Slot index of the most recently removed quest, so AddQuest can put the next quest in
            /// the same position. ClearSkipedQuests sets it to -1, which means append at the end.
            /// </summary>
            private int _lastRemoveQuest;

            /// <summary>
            /// Number of active quests whose state is Completed, recomputed by
            /// UpdateSucceedQuestsCount after loading and after every quest event.
            /// </summary>
            public readonly IntProperty SucceedQuestsCount = new IntProperty();

            public readonly BoolProperty CanSkipQuests = new BoolProperty();

            /// <summary>
            /// Raised after Quest_Completed has already removed the quest and updated the series
            /// index. The manager's refill therefore sees the freed slot.
            /// </summary>
            public event Action<Quest> QuestCompleted;
            #endregion

            #region Inits

            #region StateCollection
            /// <summary>
            /// Represents serializable collection of the objects, that implements the <see cref="UserQuestState"/> logic.
            /// </summary>
            private class StatesCollection : EObservableCollection<Quest, IQuestState>
            {
                public StatesCollection(IEnumerable<Quest> quests)
                    : base(quests)
                {
                }

                /// <summary>
                /// Rebuilds live Quest objects from the saved states through ToQuest, keeping their
                /// order. A null list gives an empty collection.
                /// </summary>
                public StatesCollection(List<UserQuestState> states)
                {
                    Items.Clear();
                    if (states != null)
                    {
                        for (var i = 0; i < states.Count; ++i)
                        {
                            Items.Add(states[i].ToQuest());
                        }
                    }
                }

                /// <summary>
                /// Converts states to the serializable collection
                /// </summary>
                public List<UserQuestState> ToStates()
                {
                    // Produces one saved state per active quest, in the same order as the
                    // collection.
                    var states = new List<UserQuestState>();
                    for (var i = 0; i < Count; i++)
                    {
                        states.Add(this[i].GetState());
                    }
                    return states;
                }
            }
            #endregion
            #endregion
            
            #region Properties

            public IObservableReadonlyCollection<IQuestState> States
            {
                get
                {
                    return _states;
                }
            }

            public int Count
            {
                get
                {
                    return _states.Count;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Order matters here. Handlers on a previous collection are removed first, so calling
            /// Init again does not leave old quests subscribed. The saved dictionary and list are
            /// stored by reference, not copied, so later changes also reach the passed userState.
            /// _staticData must be assigned before the loop, because CheckReward and
            /// UpdateQuestSkipPermission read it.
            /// </summary>
            public void Init(UserQuestsState userState, QuestsStaticData staticData)
            {
                if (_states != null)
                {
                    UnsubscribeStates();
                }
                _states = new StatesCollection(userState.States);
                _lastSkipTime = userState.LastSkipTime;
                _typeIdToSeriesIndex = userState.TypeIdToSeriesIndex ?? new Dictionary<int, int>();
                _skippedQuests = userState.SkippedQuests ?? new List<int>();
                _staticData = staticData;
                for (var i = 0; i < _states.Count; i++)
                {
                    var state = _states[i];
                    state.Init();
                    if (state.State.Value == QuestStates.Closed)
                    {
                        IncreaseSeriesIndex(state.TypeId);
                        // RemoveAt(i--) steps the index back so the loop looks at the element that
                        // slid into slot i. With [Closed, Open], index 0 is removed and the Open
                        // quest is then checked at index 0.
                        _states.RemoveAt(i--);
                    }
                    else
                    {
                        // Loaded quests without a reward get one regenerated before they are
                        // subscribed.
                        CheckReward(_states[i]);
                        state.Completed += Quest_Completed;
                    }
                }
                UpdateQuestSkipPermission();
                UpdateSucceedQuestsCount();
            }

            /// <summary>
            /// Only detaches the Completed handlers. The skip timer is stopped by Dispose, not
            /// here.
            /// </summary>
            public void DeInit()
            {
                for (var i = 0; i < _states.Count; i++)
                {
                    _states[i].Completed -= Quest_Completed;
                }
            }

            /// <summary>
            /// The list and dictionary are copied so later changes to the live state do not alter a
            /// snapshot that was already taken.
            /// </summary>
            public UserQuestsState GetState()
            {
                return new UserQuestsState
                {
                    LastSkipTime = _lastSkipTime,
                    SkippedQuests = new List<int>(_skippedQuests),
                    States = _states.ToStates(),
                    TypeIdToSeriesIndex = new Dictionary<int, int>(_typeIdToSeriesIndex)
                };
            }

            /// <summary>
            /// The dictionary holds the last series index recorded by IncreaseSeriesIndex, and the
            /// next one is that plus one. Example: no entry gives 0, and after the first close the
            /// stored 0 gives 1.
            /// </summary>
            public int GetNextSeriesIndex(int prototypeId)
            {
                int seriesIndex;
                if (_typeIdToSeriesIndex.TryGetValue(prototypeId, out seriesIndex))
                {
                    return seriesIndex + 1;
                }
                return 0;
            }

            public void IncreaseSeriesIndex(int prototypeId)
            {
                var newID = GetNextSeriesIndex(prototypeId);
                _typeIdToSeriesIndex[prototypeId] = newID;
            }

            /// <summary>
            /// A quest counts as open while it is in the collection, whatever its state value, so
            /// Completed but not yet Closed quests block their TypeId too.
            /// </summary>
            public bool IsQuestOpen(int prototypeId)
            {
                for (var i = 0; i < _states.Count; ++i)
                {
                    if (_states[i].TypeId == prototypeId)
                        return true;
                }
                return false;
            }

            public bool IsQuestSkipped(int prototypeId)
            {
                return _skippedQuests.Contains(prototypeId);
            }

            /// <summary>
            /// Posts QuestStartedMessage before inserting. The new quest takes the slot of the last
            /// removed quest if that index is still in range, otherwise it goes at the end.
            /// Example: with three quests where index 1 was just removed, the count is 2 and the
            /// new quest goes back to index 1. The current skip permission is pushed to the quest
            /// because UpdateQuestSkipPermission only reaches quests already in the collection.
            /// </summary>
            public void AddQuest(Quest state)
            {
                Messaging.GlobalMessageBus.Post(this, new QuestStartedMessage(state.Description));

                var pos = _states.Count;
                if (_lastRemoveQuest >= 0 && _lastRemoveQuest < pos) pos = _lastRemoveQuest;
                _states.Insert(pos, state);
                state.Completed += Quest_Completed;
                // check permission to skip quests
                state.SetCanSkip(CanSkipQuests.Value);
            }

            /// <summary>
            /// The index must be read before Remove, since IndexOf returns -1 once the quest is
            /// gone.
            /// </summary>
            public void RemoveQuest(Quest state)
            {
                _lastRemoveQuest = _states.IndexOf(state);
                _states.Remove(state);
                state.Completed -= Quest_Completed;
            }

            private void UnsubscribeStates()
            {
                for (var i = 0; i < _states.Count; i++)
                {
                    var state = _states[i];
                    state.Completed -= Quest_Completed;
                }
            }

            /// <summary>
            /// Stamps the skip time and recomputes permission, which turns skipping off for every
            /// active quest and starts the timer. It then records the TypeId so the Generator does
            /// not hand back the same quest in the refill that follows.
            /// </summary>
            private void SkipQuest(Quest state)
            {
                _lastSkipTime = DateTime.Now;
                UpdateQuestSkipPermission();
                _skippedQuests.Add(state.TypeId);
                _lastRemoveQuest = _states.IndexOf(state);
                RemoveQuest(state);
            }

            /// <summary>
            /// Skipping is allowed once SkipDeltaTime has passed since _lastSkipTime. Otherwise a
            /// timer fires this method again when the wait ends. Example: with a one-day delta and
            /// the last skip 20 hours ago, CanSkipQuests becomes false and the timer runs for 4
            /// hours and 1 second. A never-set _lastSkipTime is DateTime.MinValue, so skipping is
            /// allowed at once.
            /// </summary>
            public void UpdateQuestSkipPermission()
            {
                var nextSkipTime = _lastSkipTime + _staticData.SkipDeltaTime;
                var newPermission = nextSkipTime < DateTime.Now;
                if (newPermission)
                {
                    StopSkipTimer();
                }
                else
                {
                    var delta = nextSkipTime - DateTime.Now + TimeSpan.FromSeconds(1); // plus one second to fix time delay
                    StartSkipTimer(delta);
                }
                CanSkipQuests.Set(newPermission, false);
                // Every active quest gets the same permission that CanSkipQuests holds.
                for (var i = 0; i < _states.Count; i++)
                {
                    _states[i].SetCanSkip(newPermission);
                }
            }

            /// <summary>
            /// Called after each refill attempt, so a skipped TypeId is excluded from generation
            /// only until the next attempt.
            /// </summary>
            public void ClearSkipedQuests()
            {
                _lastRemoveQuest = -1;
                _skippedQuests.Clear();
            }
            /// <summary>
            /// Cleanups all object resources 
            /// </summary>
            public void Cleanup()
            {
                for (var i = 0; i < _states.Count; i++)
                {
                    var state = _states[i];
                    state.Completed -= Quest_Completed;
                }
            }

            /// <summary>
            /// Only fills in a missing reward. It uses the stored series index for the quest's
            /// TypeId, or 0 if there is none, and the last prototype with a matching TypeId,
            /// falling back to the first prototype. Prototypes must not be empty, since index 0 is
            /// read first. Example: TypeId 5 with a stored index of 2 calls GenerateReward(2) on
            /// prototype 5.
            /// </summary>
            private void CheckReward(Quest state)
            {
                if (state.Reward == null)
                {
                    var index = 0;
                    if (_typeIdToSeriesIndex != null && _typeIdToSeriesIndex.Count != 0)
                    {
                        if (_typeIdToSeriesIndex.ContainsKey(state.TypeId))
                            index = _typeIdToSeriesIndex[state.TypeId];
                    }
                    var prototype = _staticData.Prototypes[0]; // add default prototype
                    for (var i = 0; i < _staticData.Prototypes.Count; i++)
                    {
                        if (_staticData.Prototypes[i].TypeId == state.TypeId)
                            prototype = _staticData.Prototypes[i];
                    }
                    var tempReward = prototype.GenerateReward(index);
                    state.ReinitReward(tempReward);
                }
            }

            #endregion

            #region EventHadlers

            /// <summary>
            /// Handles every Completed event a quest raises, whatever its state. Skipped and Closed
            /// quests are taken out before QuestCompleted is raised, so the manager refills into a
            /// free slot with updated series data. The count is refreshed afterwards, and the bell
            /// plays only for the Completed state.
            /// </summary>
            private void Quest_Completed(Quest sender)
            {
                switch (sender.State.Value)
                {
                    case QuestStates.Skipped:
                        SkipQuest(sender);
                        break;
                    case QuestStates.Closed:
                        IncreaseSeriesIndex(sender.TypeId);
                        RemoveQuest(sender);
                        break;
                }
                if (QuestCompleted != null) QuestCompleted(sender);
                UpdateSucceedQuestsCount();

                //play bell sound when quest state changed to Completed
                if (sender.State.Value == QuestStates.Completed)
                {
                    ViewController.Instance.AudioManager.SoundChannel.Play("SmallBell", false, 0f);
                }
            }
            #endregion
            
            private void UpdateSucceedQuestsCount()
            {
                var count = 0;
                for (var i = 0; i < _states.Count; ++i)
                {
                    if (_states[i].State.Value == QuestStates.Completed) count++;
                }
                SucceedQuestsCount.Set(count, false);
            }


            /// <summary>
            /// Stopping first removes the earlier handler, so UpdateQuestSkipPermission is never
            /// attached twice. A single GameTimer is reused.
            /// </summary>
            private void StartSkipTimer(TimeSpan time)
            {
                StopSkipTimer();
                if (_skipTimer == null) _skipTimer = new GameTimer();
                _skipTimer.OnTimerEndedEvent += UpdateQuestSkipPermission;
                _skipTimer.Reset();
                _skipTimer.Start(time);
            }

            /// <summary>
            /// Does nothing until the first StartSkipTimer has created the timer.
            /// </summary>
            private void StopSkipTimer()
            {
                if (_skipTimer == null)
                    return;
                _skipTimer.OnTimerEndedEvent -= UpdateQuestSkipPermission;
                _skipTimer.Stop();
            }

            public void Dispose()
            {
                StopSkipTimer();
            }
        }

        /// <summary>
        /// The max quests count
        /// </summary>
        public const int MaxQuestsCount = 3;

        /// <summary>
        /// Current state of the manager. 
        /// </summary>
        private readonly State _currentState;

        /// <summary>
        /// Static data collection for all quests info
        /// </summary>
        private QuestsStaticData _staticData;

        /// <summary>
        /// Object for generating new quests on demand
        /// </summary>
        private Generator _questGenerator;

        public QuestManager()
        {
            // The manager listens to its State for its whole lifetime. Nothing detaches this
            // handler.
            _currentState = new State();
            _currentState.QuestCompleted += State_QuestCompleted;
        }

        #region State Properties

        public IObservableReadonlyCollection<IQuestState> States
        {
            get
            {
                return _currentState.States;
            }
        }

        public IReadOnlyProperty<int> SucceedQuestsCount
        {
            get
            {
                return _currentState.SucceedQuestsCount;
            }
        }

        public IReadOnlyProperty<bool> CanSkipQuests
        {
            get
            {
                return _currentState.CanSkipQuests;
            }
        }

        #endregion


        #region Controller Methods
        /// <summary>
        /// The validator is resolved only while no Generator exists. If none is resolved on the
        /// first call, Init throws before any state is loaded. A null state or static data is
        /// replaced with an empty object, and an empty prototype list means no quests are
        /// generated.
        /// </summary>
        public void Init(UserQuestsState state, QuestsStaticData staticData)
        {
            var validator = DependencyResolver<IQuestPrototypeValidator>.Resolve();
            if (validator != null && _questGenerator == null)
            {
                _questGenerator = new Generator(validator);
            }
            if (_questGenerator == null)
                throw new InvalidOperationException("Not Injected");

            _staticData = staticData ?? new QuestsStaticData();
            _currentState.Init(state ?? new UserQuestsState(),_staticData);
            UpdateQuestsState();
        }

        public void DeInit()
        {
            _currentState.DeInit();
        }

        public UserQuestsState GetState()
        {
            return _currentState.GetState();
        }

        public QuestsStaticData GetData()
        {
            return _staticData;
        }

        /// <summary>
        /// Returns the first active quest with that TypeId, or null if none is active.
        /// </summary>
        public IQuestState GetStateById(int id)
        {
            foreach(var state in _currentState.States)
            {
                if (state.TypeId == id)
                    return state;
            }
            return null;
        }
        #endregion
        
        /// <summary>
        /// Fills up to MaxQuestsCount quests when at least three prototypes exist, or otherwise up
        /// to the number of prototypes. Attempts are capped at 3 times the prototype count, so
        /// repeated null results from the Generator cannot loop forever. Example: with 5 prototypes
        /// and 2 active quests, one quest is needed and at most 15 attempts are made. The skipped
        /// list is cleared after each attempt, so if the first attempt yields nothing, a
        /// just-skipped TypeId can be picked on the second.
        /// </summary>
        private void UpdateQuestsState()
        {
                // while new quests available and need new
            for (int i = 0; ((_currentState.Count < MaxQuestsCount && _staticData.Prototypes.Count >= MaxQuestsCount)
                    || (_staticData.Prototypes.Count < MaxQuestsCount && _currentState.Count < _staticData.Prototypes.Count))
                    && i < MaxQuestsCount * _staticData.Prototypes.Count;
                ++i)
            {
                // create next random quest
                var newState = _questGenerator.CreateQuest(_staticData, _currentState);
                // if next quest is valid, add it to state
                if (newState != null)
                {
                    if (newState.Reward == null)
                        Debug.LogWarning("Created quest with empty reward! : " + newState);
                    _currentState.AddQuest(newState);
                }
                // reset skips
                _currentState.ClearSkipedQuests();
            }
        }

        /// <summary>
        /// QuestCompleteMessage is posted for every event. By the time this runs, State has already
        /// removed a Closed or Skipped quest, so UpdateQuestsState has a free slot to fill.
        /// </summary>
        private void State_QuestCompleted(Quest sender)
        {
            Messaging.GlobalMessageBus.Post(this, new QuestCompleteMessage(sender));

            switch (sender.State.Value)
            {
                // The reward is applied before the refill, when the quest has one.
                case QuestStates.Closed:
                    // reward given
                    if (sender.Reward != null) sender.Reward.Apply();
                    // create new quest
                    UpdateQuestsState();
                    Messaging.GlobalMessageBus.Post(this, new QuestCompletedMessage(sender.Description));
                    break;
                case QuestStates.Skipped:

                    // create new quest
                    UpdateQuestsState();
                    Messaging.GlobalMessageBus.Post(this, new QuestSkipedMessage(sender.Description));
                    break;
            }
        }

        #region IDisposable

        /// <summary>
        /// Stops the skip timer. Quest event subscriptions are left to DeInit.
        /// </summary>
        public void Dispose()
        {
            if(_currentState != null)
                _currentState.Dispose();
        }

        #endregion
    }
}
