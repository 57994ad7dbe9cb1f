/*
 * Drives the tutorial: it keeps at most one candidate scene per block active, polls their rules on
 * a scheduler tick and plays the first scene whose rules pass as a chain of behaviour trees.
 * Passed scenes, skipped blocks and finished persistent tasks are recorded in a TutorialState.
 * Create builds the manager and caches every behaviour tree; Start then registers it in the
 * context, starts persistent tasks and activates the first scenes. While a scene plays the active
 * list stays empty, so nothing else triggers until its completion callback rebuilds it. Progress
 * is posted on the global message bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Behaviour;
using Core;
using Core.Data;
using Core.Messaging;
using Core.Serialization;
using TutorialSystem.PersistantTasks;
using UnityEngine;

namespace TutorialSystem
{
    public class TutorialManager
    {
        public const       string kTutorialManagerKey     = "TutorialManager";
        public const       string TutorialMeetingTrigerKey = "TutorialMeetingTrigerKey";

        /// <summary>
        /// Items waiting to trigger, at most one per block; emptied whenever a scene starts.
        /// </summary>
        private readonly List<TutorialSystem.Models.TutorialDataItem> _activatedScenes = new List<TutorialSystem.Models.TutorialDataItem>();

        /// <summary>
        /// Unfinished tasks; a task leaves on completion or exception and its key goes to
        /// PassedPersistantTasks, so Init filters it out on later runs.
        /// </summary>
        private List<TutorialSystem.PersistantTasks.TutorPersistantTask> _persistantTasks = new List<TutorPersistantTask>();
        /// <summary>
        /// Reused scratch list so tasks are removed only after each loop over _persistantTasks
        /// ends.
        /// </summary>
        private List<TutorialSystem.PersistantTasks.TutorPersistantTask> _tasksToRemove = new List<TutorPersistantTask>(10);
        private bool                 _isTutorialStarted;
        private TutorialState _state;

        private TutorialSystem.Models.TutorialData                  _data;

        private IDynamicContext            _context;
        private TutorialScene              _currentScene;
        /// <summary>
        /// Parsed trees keyed by behaviour key, filled once by CacheBehaviours.
        /// </summary>
        private Dictionary<string, BehaviourTree> _behaviourTreesCache;
        private TutorialMenuController     _menuController;
        private AlertWindowController      _alertController;
        /// <summary>
        /// Snapshot taken from Game.Controller right after a scene starts; cleared when it
        /// completes.
        /// </summary>
        private GameState                  _tempGameState;

        private uint _updateSchedulerKey;
        /// <summary>
        /// Set at the end of Start; Update is scheduled earlier, in Init, and does nothing until
        /// this is true.
        /// </summary>
        private bool _isStarted;
        
        public GameState TempGameState
        {
            get { return _tempGameState; }
        }

        /// <summary>
        /// Returns the state's own list, not a copy, so changes made through it affect which scenes
        /// activate.
        /// </summary>
        public List<string> PassedScenes
        {
            get { return _state.PassedScenes; }
        }

        public TutorialMenuController MenuController
        {
            get { return _menuController; }
        }
        
        public bool IsTutorialStarted
        {
            get { return _isTutorialStarted; }
        }

        /// <summary>
        /// Private so instances come only from Create, which runs Init.
        /// </summary>
        private TutorialManager() { }

        private void Init(TutorialState state, TutorialSystem.Models.TutorialData data)
        {
            _data  = data;
            // A null state starts progress from nothing.
            _state = state ?? new TutorialState();
            _menuController = TutorialMenuController.Create();
            _menuController.Setup(Tutor_ViewController_OnSkip, null);
            _alertController = new AlertWindowController();
            CacheBehaviours();
            // Only tasks whose key is not already in PassedPersistantTasks are kept.
            _persistantTasks = data.PersistantTasks
                .Where(t => !_state.PassedPersistantTasks.Contains(t.Key))
                .Select( t => t )
                .ToList();

		    // The returned key is what Stop uses to unschedule Update.
		    _updateSchedulerKey = Director.Instance.Scheduler.ScheduleUpdate(Update, 0.1f);
        }

        public void DeInit()
        {
            Stop();
            MentorController.Dispose();
            PointerController.Dispose();
            PointerControllerTutorial.Dispose();
        }

        public TutorialState GetState()
        {
            return _state;
        }

        public void Start(IDynamicContext context)
        {
            _context = context;
            // Registers the manager under kTutorialManagerKey so code holding the context can
            // reach it.
            _context.Set(TutorialManager.kTutorialManagerKey, this);
            
            InitAndStartPersistantTasks();
            UpdateState();
            _isStarted = true;
        }

        void Update()
        {
            if (!_isStarted)
            {
                return;
            }

            for (int i = 0; i < _activatedScenes.Count; i++)
            {
                var tutor = _activatedScenes[i];
                // A passing skip rule marks the scene passed, and UpdateState rebuilds
                // _activatedScenes inside this loop, so the index continues over the rebuilt list.
                if (tutor.UpdateSkipRules())
                {
                    _state.PassedScenes.Add(tutor.Key);
                    UpdateState();
                }
            }

            for (int i = 0; i < _activatedScenes.Count; i++)
            {
                var tutor = _activatedScenes[i];
                // Rule_Trigger clears _activatedScenes, so Count drops to 0 and at most one scene
                // starts per tick.
                if (tutor.UpdateRules())
                {
                    Rule_Trigger(tutor);
                }
            }

            // Persistent tasks tick on every call, whether or not a scene is playing.
            UpdatePersistantTasks();
        }

        public void Stop()
        {
            if (Director.Exists)
            {
                Director.Instance.Scheduler.UnSchedule(_updateSchedulerKey);
            }
        }

        private void Rule_Trigger(TutorialSystem.Models.TutorialDataItem tutor)
        {
            ClearActiveRules();
            // The main tree must be in the cache; start and stop trees are optional and looked up
            // only when their key is set.
            BehaviourTree bt = _behaviourTreesCache[tutor.BehaviourKey];
            BehaviourTree btStart = null;
            if(!string.IsNullOrEmpty(tutor.BehaviourStartKey) && _behaviourTreesCache.ContainsKey(tutor.BehaviourStartKey))
            {
				btStart = _behaviourTreesCache[tutor.BehaviourStartKey];
            }
            BehaviourTree btFinish = null;
            if(!string.IsNullOrEmpty(tutor.BehaviourStopKey) && _behaviourTreesCache.ContainsKey(tutor.BehaviourStopKey))
            {
				btFinish = _behaviourTreesCache[tutor.BehaviourStopKey];
            }

            _currentScene = new TutorialScene(tutor.Key, tutor.BlockId, bt, btStart, btFinish);
            _currentScene.Start(_context, CurrentScene_OnCompleted);

            // The tutorial-start message is posted only when nothing has been passed or skipped,
            // that is, for the very first scene.
            if (_state.PassedScenes.Count == 0 && _state.SkipedBlocks.Count == 0)
            {
                OnTutorialStart(_currentScene);
            }

            OnSceneStart(_currentScene);
            // Taken after the scene's trees have been started.
            _tempGameState = Game.Controller.GetState();
        }

        void CurrentScene_OnCompleted(NodeState state)
        {
            // A failed scene is logged but still recorded as passed.
            _state.PassedScenes.Add(_currentScene.Key);

            if (state == NodeState.Failed)
            {
                Debug.LogError("Tutorial scene result: Failed.");
            }

            OnTutorialSceneFinish(_currentScene);
            // Kept in a local because _currentScene is nulled before OnSceneFinish needs the
            // scene.
            var currentScene = _currentScene;
            _tempGameState = null;
            _currentScene = null;
            _menuController.Hide();
            _isTutorialStarted = false;
            OnSceneFinish(currentScene);
            
            // Activates the next unpassed scene of each block, or posts the finish message if none
            // remain.
            UpdateState();
        }
        
        private void UpdateState()
        {
            ClearActiveRules();

            // Items are scanned in data order and a block already represented is passed over, so
            // each block activates only its first unpassed item. Example: block A with a1 passed
            // and a2, a3 open activates a2 only.
            foreach (var item in _data.Items)
            {
                var isPassedScene   = _state.PassedScenes.Contains(item.Key);
                var isSkippedBlock  = _state.SkipedBlocks.Contains(item.BlockId);
                var isBlockActive   = _activatedScenes.Any(i => item.BlockId == i.BlockId);

                if (!isPassedScene && !isSkippedBlock && !isBlockActive)
                {
                    _activatedScenes.Add(item);
                }
            }

            // An empty list means every item is passed or in a skipped block.
            if (!_activatedScenes.Any())
            {
                OnTutorialFinish();
                return;
            }

            for (var i = 0; i < _activatedScenes.Count; i++)
            {
                _activatedScenes[i].StartRules(_context);
                _activatedScenes[i].StartSkipRules(_context);
				Debug.LogFormat ("Tutorial {0} rule has been activated.", _activatedScenes [i]);
            }
        }

        /// <summary>
        /// Both rule lists of each active item are stopped before the list is cleared.
        /// </summary>
        private void ClearActiveRules()
        {
            for (var i = 0; i < _activatedScenes.Count; i++)
            {
                _activatedScenes[i].StopRules();
                _activatedScenes[i].StopSkipRules();
            }

            _activatedScenes.Clear();
        }
        
        void Tutor_ViewController_OnSkip ()
		{
            // SkipAlert_OkHandler runs only when the player confirms the alert.
            _alertController.ShowAlert(
                    "Skip tutorial scene",
                    "Are you sure you want to skip the tutorial?",
                    null,
                    SkipAlert_OkHandler,
                    BaseAlertController.AlertType.BtnNoSure
                );
		}

		void Tutor_ViewController_OnSkipAll ()
		{
			 // Marks every item passed and every block skipped, then stops the current scene's
			 // main tree.
			 _state.PassedScenes = _data.Items.Select (i => i.Key).ToList ();
			 _state.SkipedBlocks = _data.Items.Select (i => i.BlockId).Distinct ().ToList ();
			 
			  _currentScene.Stop ();
		}

		void SkipAlert_OkHandler ()
		{
			 // Every item of the current block is marked passed, including ones not yet reached,
			 // and the block is recorded as skipped.
			 var blockNames = _data.Items.Where (i => i.BlockId == _currentScene.BlockId).Select (i => i.Key);
			_state.PassedScenes.AddRange (blockNames);
			  _state.SkipedBlocks.Add (_currentScene.BlockId);

             OnTutorialSkiped(_currentScene);
             
			 _currentScene.Stop ();
		}

        void OnSceneStart(TutorialScene scene)
        {
            _isTutorialStarted = true;

            // DisableAllBegin here is paired with DisableAllEnd in OnSceneFinish.
            Game.Interaction.DisableAllBegin();
            Game.Controller.Banners.Pause();
            Game.Controller.Banners.HideAll();
            Game.Controller.TutorialPanelController.Pause();
            Game.Controller.ApplyActiveRewards();
        }

        void OnSceneFinish(TutorialScene scene)
        {
			Game.Interaction.DisableAllEnd ();
            MentorController.Current.HideMentor();
            // The block is finished when no other item of it remains unpassed. Example: block B
            // with b1 and b2; finishing b1 while b2 is open gives false, finishing b2 gives true.
            bool isCompleted = !_data.Items.Any(
                sd => sd.Key != scene.Key && sd.BlockId == scene.BlockId && !_state.PassedScenes.Contains(sd.Key)
                );

            if (isCompleted)
            {
                OnBlockFinished(scene.BlockId);
            }

            // Each pointer type is hidden only if one currently exists.
            if (PointerControllerTutorial.ExistCurrent(PointerType.Arrow))
            {
                PointerControllerTutorial.Current(PointerType.Arrow).HidePointer();
            }
            if (PointerControllerTutorial.ExistCurrent(PointerType.Finger))
            {
                PointerControllerTutorial.Current(PointerType.Finger).HidePointer();
            }
            if (PointerControllerTutorial.ExistCurrent(PointerType.SwipeFinger))
            {
                PointerControllerTutorial.Current(PointerType.SwipeFinger).HidePointer();
            }
            Game.Controller.Banners.Resume();
            Game.Controller.TutorialPanelController.Resume();
        }

        void OnTutorialStart(TutorialScene scene)
        {
            Core.Messaging.Messaging.GlobalMessageBus.Post(this, new TutorialStartMessage(scene.BlockId));
        }

        void OnBlockFinished(string id)
        {
            Core.Messaging.Messaging.GlobalMessageBus.Post(this, new TutorialBlockFinishMessage(id));
        }
        
        void OnTutorialSceneFinish(TutorialScene scene)
        {

        }

        void OnTutorialFinish()
        {
            Core.Messaging.Messaging.GlobalMessageBus.Post(this, new TutorialFinishMessage());
        }

        void OnTutorialSkiped(TutorialScene scene)
        {
            Core.Messaging.Messaging.GlobalMessageBus.Post(this, new TutorialSkipedMessage(scene.Key));
        }
        
        /// <summary>
        /// Every main, start and stop key is read as text from the resource manager and
        /// deserialized. Dictionary.Add throws on a repeated key, so no two items, nor one item's
        /// own keys, may share a behaviour key.
        /// </summary>
        private void CacheBehaviours()
        {
            if (_behaviourTreesCache == null)
            {
                _behaviourTreesCache = new Dictionary<string, BehaviourTree>();
            }

            _behaviourTreesCache.Clear();
            
            IResourceManager resourceManager = AppResources.Instance.ResourceManager;

            foreach (var item in _data.Items)
            {
                string behaviourData = resourceManager.Evaluate<string>(item.BehaviourKey);
                BehaviourTree behaviour = Serialization.Serializer.DeSerializeFromString<BehaviourTree>(behaviourData);
                _behaviourTreesCache.Add(item.BehaviourKey, behaviour);
                
                if (!string.IsNullOrEmpty(item.BehaviourStartKey))
                {
                    string behaviourDataStart = resourceManager.Evaluate<string>(item.BehaviourStartKey);
                    BehaviourTree behaviourStart = Serialization.Serializer.DeSerializeFromString<BehaviourTree>(behaviourDataStart);
                    _behaviourTreesCache.Add(item.BehaviourStartKey, behaviourStart);
                }
                
                if (!string.IsNullOrEmpty(item.BehaviourStopKey))
                {
                    string behaviourDataFinish = resourceManager.Evaluate<string>(item.BehaviourStopKey);
                    BehaviourTree behaviourFinish = Serialization.Serializer.DeSerializeFromString<BehaviourTree>(behaviourDataFinish);
                    _behaviourTreesCache.Add(item.BehaviourStopKey, behaviourFinish);
                    
                }
            }
        }
        
        /// <summary>
        /// Start must still be called with a context before any tick has effect.
        /// </summary>
        public static TutorialManager Create(TutorialState state, TutorialSystem.Models.TutorialData data)
        {
            TutorialManager result = new TutorialManager();
            result.Init(state, data);
            return result;
        }

        private void InitAndStartPersistantTasks()
        {
            // Two phases: every task is initialized before any is started. A task failing either
            // phase is dropped and recorded as passed, so it is not run on later loads; Init
            // failures are not logged, Start failures are.
            _tasksToRemove.Clear();
            
            for (int i = 0; i < _persistantTasks.Count; i++)
            {
                var task = _persistantTasks[i];
                try
                {
                    task.Init(_context);
                }
                catch
                {
                    _tasksToRemove.Add(task);
                }
            }
            
            for (int i = 0; i < _tasksToRemove.Count; i++)
            {
                _persistantTasks.Remove(_tasksToRemove[i]);
                _state.PassedPersistantTasks.Add(_tasksToRemove[i].Key);
            }

            _tasksToRemove.Clear();
            for (int i = 0; i < _persistantTasks.Count; i++)
            {
                var task = _persistantTasks[i];
                try
                {
                    task.Start();
                }
                catch (Exception exception)
                {
                    _tasksToRemove.Add(task);
                    Debug.LogError(exception.Message);
                }
            }
            
            for (int i = 0; i < _tasksToRemove.Count; i++)
            {
                _persistantTasks.Remove(_tasksToRemove[i]);
                _state.PassedPersistantTasks.Add(_tasksToRemove[i].Key);
            }
        }

        private void UpdatePersistantTasks()
        {
            _tasksToRemove.Clear();
            
            for (int i = 0; i < _persistantTasks.Count; i++)
            {
                var task = _persistantTasks[i];
                try
                {
                    // A result other than Running ends the task: it is stopped, removed and
                    // recorded as passed. A task that throws is removed and recorded without Stop.
                    NodeState state = task.Tick(Time.deltaTime);
                    if (state != NodeState.Running)
                    {
                        task.Stop();
                        _tasksToRemove.Add(task);
                    }
                }
                catch (Exception exception)
                {
                    _tasksToRemove.Add(task);
					Debug.LogError(exception.Message);
                }
            }
            
            // Removal happens after the loop so the list is not changed while being indexed.
            for (int i = 0; i < _tasksToRemove.Count; i++)
            {
                _persistantTasks.Remove(_tasksToRemove[i]);
                _state.PassedPersistantTasks.Add(_tasksToRemove[i].Key);
            }
        }

        /// <summary>
        /// Plays up to three trees in turn: the optional start tree, the main tree, then the
        /// optional finish tree, and reports to the callback at the end.
        /// </summary>
        private class TutorialScene
        {
            private Action<NodeState> _callback;

            private IDynamicContext _context;

            public string Key;
            public string BlockId;

            public TutorialScene(string key, string blockId, BehaviourTree bt, BehaviourTree btStart, BehaviourTree btFinish)
            {
                Key = key;
                BlockId = blockId;
                Behaviour = bt;
                BehaviourStart = btStart;
                BehaviourFinish = btFinish;
            }
            
            public BehaviourTree BehaviourStart { get; set; }
            public BehaviourTree BehaviourFinish { get; set; }
            public BehaviourTree Behaviour { get; set; }

            
            public void Start(IDynamicContext context, Action<NodeState> callback)
            {
                _callback   = callback;
                _context = context;

                if (BehaviourStart != null)
                {
                    // The start tree's result is ignored; the main tree runs after it either way.
                    BehaviourStart.Start(_context, StartBehaviour_OnFinished);
                }
                else
                {
                    Behaviour.Start(_context, Behaviour_OnFinished);
                }
            }

            public void Stop()
            {
                // Only the main tree is stopped.
                Behaviour.Stop();
            }

            void StartBehaviour_OnFinished(NodeState state)
            {
                Behaviour.Start(_context, Behaviour_OnFinished);
            }

            /// <summary>
            /// With a finish tree, the callback gets the finish tree's result; otherwise it gets
            /// the main tree's.
            /// </summary>
            void Behaviour_OnFinished(NodeState state)
            {
                if (BehaviourFinish != null)
                {
                    BehaviourFinish.Start(_context, FinishBehaviour_OnFinished);
                }
                else if (_callback != null)
                {
                    _callback(state);
                }
            }

            void FinishBehaviour_OnFinished(NodeState state)
            {
                if (_callback != null)
                {
                    _callback(state);
                }
            }
        }
    }
}
