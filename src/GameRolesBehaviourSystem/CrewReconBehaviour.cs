/*
 * Runs one crew member's reconnaissance trip as a state machine that generates events, fills a
 * bag, writes a journal and ends in a return, jail or hospital. Each ReconStates value maps to a
 * nested State object, and each state picks a behaviour-tree wrapper through BehaviourState so the
 * character's movement follows the logic. States share the outer instance's fields: the pending
 * and last event, the two timers, the stranger facade and the pause bookkeeping. Init must run
 * before Activate, because states copy the scheduler and behaviours need the presenter when built.
 * GetState snapshots everything so Init can resume a trip later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data;
using Celebrities;
using UnityEngine;
using DependecyInjection;

namespace GameRolesBehaviourSystem
{
	public class CrewReconBehaviour : BaseBehaviour, IHumanBehaviour
	{
		#region Nested Types [modificators]

		/// <summary>
		/// Selects which behaviour tree drives the character; several values share one tree type,
		/// such as Fighting using the idle tree and PreJail and PreHospital sharing one.
		/// </summary>
		private enum BehaviourStates
		{
			None,
			Idle,
			Moving,
			InHouse,
			PrepareMeeting,
			Meeting,
			Fighting,
			Chase,
			Returning,
			PreJail,
			PreHospital,
		}


		/// <summary>
		/// Logical recon states, each paired one-to-one with a State subclass in EnsureStates; the
		/// value is published through TheState and saved in GetState.
		/// </summary>
		public enum ReconStates
		{
			None,
			Idle,
			RegularRecon,
			PreMeeting,
			Meeting,
			Chase,
			Fight,
			Returning,
			Returned, 
			PreJail,
			PreHospital,
		}


		/// <summary>
		/// How the trip ended; None means still running, which Init uses to discard a saved end
		/// time.
		/// </summary>
		public enum ReconEndingState
		{
			None,
			Success,
			InJail,
			InHospital,
		}

		#endregion

		#region Constants

		/// <summary>
		/// Maximum number of recent plain journal phrases returned by the GetLastRegularInfos
		/// overloads.
		/// </summary>
		private const int kUsePreviousLog = 8;

		#endregion

		#region Fields

		/// <summary>
		/// Starts at None so the first assignment of any other value goes through the setter and
		/// activates a behaviour.
		/// </summary>
		private BehaviourStates _behaviourState = BehaviourStates.None;

		private DynamicContext _behaviourContext;

		/// <summary>
		/// The active behaviour tree; its OnFailed is wired to BehaviourFailed only while it is
		/// current.
		/// </summary>
		private IHumanBehaviour _currentBehaviour;

		private Dictionary<BehaviourStates, IHumanBehaviour> _behaviours;

		private State _currentState;

		private Dictionary<ReconStates, State> _states;

		/// <summary>
		/// Observable wrapper around the current ReconStates value, set by SetState before the new
		/// state's Start runs.
		/// </summary>
		private readonly Property<ReconStates, CrewReconBehaviour> _state;

		#endregion

		#region Context

		private HumanPresenter _presenter;

		private ReconStaticData _data;

		private ReconController _recon;

		private ReconPresenter _pRecon;

		private Scheduler _scheduler;


		/// <summary>
		/// Result of the latest chase or fight roll; ChaseState, MeetingState.Finish and
		/// EnsureInitState write it, and ProcessMeetOutcome reads it.
		/// </summary>
		private bool _isPositiveOutcome;

		/// <summary>
		/// Event generated but not yet applied; ApplyEvent moves it into _last and clears it.
		/// </summary>
		private ReconEvent _next;

		/// <summary>
		/// Most recently applied event; meeting, chase and fight read its type to know whether a
		/// cop or a gang is involved.
		/// </summary>
		private ReconEvent _last;

		private StrangerFacade _stranger;

		/// <summary>
		/// State read from the save, consumed once by EnsureInitState on Activate.
		/// </summary>
		private ReconStates _initState;

		/// <summary>
		/// Accumulated pause and offline ticks; adding it to the start time shifts the start
		/// forward so elapsed duration leaves pauses out.
		/// </summary>
		private long _totalReconPauseTime;

		private long _reconStartTime;

		/// <summary>
		/// Frozen duration once the trip ends or deactivates; zero means ReconDuration is computed
		/// live.
		/// </summary>
		private long _reconEndTime;

		/// <summary>
		/// Elapsed decision time kept so a restored Meeting state restarts the timer where it
		/// stopped.
		/// </summary>
		private float _decisionTimeProgress;

		private readonly GameTimer _decisionTimer = new GameTimer();

		private readonly GameTimer _generateEventsTimer = new GameTimer();

		/// <summary>
		/// Elapsed event-timer time, used as the hasPassed argument when the timer restarts after a
		/// reload.
		/// </summary>
		private float _generateEventsTimerProgress;

		/// <summary>
		/// Where the stranger stood before the meeting; Meeting uses it to respawn the stranger if
		/// none exists after a reload.
		/// </summary>
		private Vector3 _preMeetingEnemyPos = new Vector3(0, 300, 0);

		private readonly Property<ReconEndingState, CrewReconBehaviour> _endingState;

		/// <summary>
		/// Ticks at the moment of pause; zero means no pause is open.
		/// </summary>
		private long _pauseWroteTime;

		private long _pauseTime;

		/// <summary>
		/// Capacity saved with the trip so a restored bag keeps its size even if the controller's
		/// value changes.
		/// </summary>
		private int _reconBagCapacity;

		private bool _isPaused;

		/// <summary>
		/// Duration snapshot returned by ReconDuration while paused, so the reported time stays
		/// frozen.
		/// </summary>
		private long _timeDurationInPause;

		private CooldownController _cooldownController;
		#endregion

		#region Constructor

		public CrewReconBehaviour()
		{
			_state = new Property<ReconStates, CrewReconBehaviour>(this);
			_endingState = new Property<ReconEndingState, CrewReconBehaviour>(this);
		}

		#endregion

		#region Properties

        /// <summary>
        /// Setting a new value looks up its behaviour and swaps it in; assigning the current value
        /// does nothing, and None maps to null, which only deactivates the old behaviour.
        /// </summary>
        private BehaviourStates BehaviourState
		{
			get { return _behaviourState; }
			set
			{
				if (_behaviourState == value) return;

				_behaviourState = value;

				var behaviour = _behaviours[_behaviourState];
				SwitchBehaviour(behaviour);
			}
		}

		/// <summary>
		/// Unsubscribes OnFailed before deactivating the old behaviour so a failure raised during
		/// teardown is not routed to this instance.
		/// </summary>
		private void SwitchBehaviour(IHumanBehaviour behaviour)
		{
			if (_currentBehaviour != null)
			{
				_currentBehaviour.OnFailed -= BehaviourFailed;
				_currentBehaviour.Deactivate();
				_currentBehaviour = null;
			}

			_currentBehaviour = behaviour;

			if (_currentBehaviour != null)
			{
				_currentBehaviour.OnFailed += BehaviourFailed;
				_currentBehaviour.Activate();
			}
		}

		/// <summary>
		/// Built once; the shared DynamicContext holds the presenter components that every tree
		/// reads, and states later write TargetPos and StandbyPoint into it.
		/// </summary>
		private void EnsureBehaviours()
		{
			if (_behaviours != null)
				return;

			_behaviours = new Dictionary<BehaviourStates, IHumanBehaviour>();
			_behaviourContext = new DynamicContext();
			_behaviourContext.Set("HumanPresenter", _presenter);
			// Each recon gets its own route controller bound to its presenter.
			_behaviourContext.Set("HumanRouteComponent", new ReconRouteController(_presenter));
			_behaviourContext.Set("HumanAnimationComponent", _presenter.AnimationComponent);
			_behaviourContext.Set("HumanMovementComponent", _presenter.HumanMovementComponent);

			_behaviours.Add(BehaviourStates.None, null);
			_behaviours.Add(BehaviourStates.Idle, new IdleBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Fighting, new IdleBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Moving, new MovingBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.InHouse, new InHouseBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.PrepareMeeting, new PreMeetingBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Meeting, new MeetingBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Chase, new ChaseBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Returning, new ReturningBehavior(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.PreJail, new PreJailHospitalBehaviour(_presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.PreHospital, new PreJailHospitalBehaviour(_presenter, _behaviourContext));
		}


		public ReconStates CurrentState
		{
			get { return _currentState.Type; }
		}

		/// <summary>
		/// Re-entering the current state is a no-op. Otherwise the old state finishes first, the
		/// property is updated, and only then do Start and Execute run, so code inside Start sees
		/// the new state and may itself call SetState again.
		/// </summary>
		private void SetState(ReconStates state)
		{
			if (_currentState != null && _currentState.Type == state)
				return;

			if (_currentState != null)
			{
				_currentState.Finish();
				_currentState = null;
			}

			_currentState = _states[state];
			if (_currentState != null)
			{
				_state.Set(state);
				_currentState.Start();
				_currentState.Execute();
			}
		}

		/// <summary>
		/// Built lazily on first Activate; each State copies the scheduler in its constructor, so
		/// Init must have set _scheduler before this runs.
		/// </summary>
		private void EnsureStates()
		{
			if (_states != null)
				return;

			_states = new Dictionary<ReconStates, State>()
			{
				{ReconStates.None, new NoneState(this)},
				{ReconStates.Idle, new IdleState(this)},
				{ReconStates.RegularRecon, new RegularState(this)},
				{ReconStates.PreMeeting, new PreMeetingState(this)},
				{ReconStates.Meeting, new MeetingState(this)},
				{ReconStates.Chase, new ChaseState(this)},
				{ReconStates.Fight, new FightState(this)},
				{ReconStates.Returning, new ReturningState(this)},
				{ReconStates.Returned, new ReturnedState(this)},
				{ReconStates.PreJail, new PreJailState(this)},
				{ReconStates.PreHospital, new PreHospitalJail(this)}
			};
		}

		public IHuman Controller { get; private set; }
		public ReconTypes Type { get; set; }


		/// <summary>
		/// Always asks the controller; unlike _reconBagCapacity, this is not the saved capacity.
		/// </summary>
		public int ReconBagCapacity
		{
			get { return _recon.GetBagCapacity(this); }
		}


		/// <summary>
		/// Converts configured seconds to ticks (100 ns each); for example 600 seconds gives
		/// 6,000,000,000 ticks.
		/// </summary>
		public long ReconMaxDuration
		{
			// ReconDuration already leaves paused time out, so the limit stays as configured.
			get { return TimeSpan.FromSeconds(_data.ReconMaxDuration).Ticks; }
		}


		/// <summary>
		/// Checked in priority order: the paused snapshot, then a frozen end value, then the live
		/// span from the pause-shifted start time to now.
		/// </summary>
		public long ReconDuration
		{
			get
			{
				if (_isPaused)return _timeDurationInPause;
				
				if (_reconEndTime > 0)
					return _reconEndTime;
				
				return DateTime.Now.Ticks - ReconStartTime;
			}
		}

		/// <summary>
		/// For example, a trip that began at tick S and was paused for ten seconds reports S plus
		/// 100,000,000 ticks, so the live duration ignores those ten seconds.
		/// </summary>
		public long ReconStartTime
		{
			get { return _reconStartTime + _totalReconPauseTime; }
		}

		public long TotalPauseTime
		{
			get { return _totalReconPauseTime; }
		}

		public int ReconStartRealTime { get; private set; }

		/// <summary>
		/// Interval until the next generated event, looked up from static data by the character's
		/// current speed.
		/// </summary>
		private int EventUpdateTime
		{
			get { return _data.GetUpdateTime(Controller.Speed.Value); }
		}

		/// <summary>
		/// Absolute tick timestamp the configured number of seconds from now; ProcessMeetOutcome
		/// passes it for both jail and hospital.
		/// </summary>
		private long JailExitTime
		{
			get { return DateTime.Now.AddSeconds(_data.JailExitTime).Ticks; }
		}

		private int RegularChaseDuration
		{
			get { return _data.Meeting.RegularChaseDuration; }
		}

		private int MeetingFightTime
		{
			get { return _data.Meeting.MeetingFightTime; }
		}

		public int MeetingDecisionTime
		{
			get { return _data.Meeting.MeetingDecisionTime; }
		}

		/// <summary>
		/// Ratio of elapsed to maximum duration, not clamped; 150 seconds into a 300-second trip
		/// gives 0.5.
		/// </summary>
		public float Progress
		{
			get { return ReconDuration / (float) ReconMaxDuration; }
		}

		/// <summary>
		/// Reports zero whenever the decision timer is not running, rather than its last value.
		/// </summary>
		public float MeetingDecisionProgress
		{
			get { return _decisionTimer.IsRunning == false ? 0f : _decisionTimer.Progress; }
		}

		public IReadOnlyProperty<ReconStates, CrewReconBehaviour> TheState
		{
			get { return _state; }
		}


		public IReadOnlyProperty<ReconEndingState, CrewReconBehaviour> EndReconState
		{
			get { return _endingState; }
		}

		public ReconJournal Journal { get; private set; }

		public ReconBag Bag { get; private set; }

		public ReconEvent LastEvent
		{
			get { return _last; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised after an event is applied, with the trip duration at that moment.
		/// </summary>
		public event Action<ReconEvent, long> ReconEventHappend;

		#endregion

		#region IHumanBehaviour [realization]

		public void Inject(IHuman human)
		{
			Controller = human;
		}

		/// <summary>
		/// Restores a saved trip when ReconStartTime is positive, otherwise starts a fresh one with
		/// a start journal entry. Static data, the controller and the stranger facade must be set
		/// before the bag and cooldown controller, which ask the controller for capacity and
		/// cooldowns.
		/// </summary>
		public void Init(ReconBehaviourState state)
		{
			_scheduler = Director.Instance.Scheduler;
			_data = Game.Controller.StaticData.Recon;
			_recon = DependecyInjection.DependencyResolver<ReconController>.Resolve();
			_stranger = new StrangerFacade();
			_stranger.Init(this);
			
			Type = state.Type;
			Journal = new ReconJournal();
			Journal.Init(state.Journal);
			// A saved capacity of zero means none was stored, so the controller supplies it.
			_reconBagCapacity = state.ReconBagCapacity==0 ? _recon.GetBagCapacity(this) : state.ReconBagCapacity;
			Bag = new ReconBag(_reconBagCapacity);
			Bag.Init(state.Bag);

			_cooldownController = new CooldownController(_recon, this);

			if (state.ReconStartTime > 0)
			{
				_reconStartTime = state.ReconStartTime;
				ReconStartRealTime = state.ReconStartRealTime;
				_totalReconPauseTime = state.TotalPauseTime;
				// Time between the last save and now counts as pause, so offline time does not
				// advance the trip.
				_totalReconPauseTime += CalculatePauseTimeBeforePreviousSession(state.WroteTime);
			}
			else
			{
				_reconStartTime = _recon.Now();
				ReconStartRealTime = _recon.NowRealGame();
				// Runs after ReconStartRealTime is set because the entry is stamped with it.
				JournalStartRecon();
				_totalReconPauseTime = 0;
			}

			_reconEndTime = state.ReconEndTime;
			_decisionTimeProgress = state.DecisionTimeProgress;
			_preMeetingEnemyPos = state.PremeetingEnemyPos;
			_initState = state.State;
			_last = state.LastEvent;
			_next = state.NextEvent;
			
			_endingState.Set(state.EndingState);
			// A saved end time is meaningful only for a finished trip; for a running one it is
			// cleared so ReconDuration computes live again.
			if (_endingState.Value == ReconEndingState.None)
			{
				_reconEndTime = 0;
			}

			_generateEventsTimerProgress = state.GenerateEventsProgress;

			Controller.OnPause += OnHumanPause;
			Controller.OnResume += OnHumanResume;

			// Counters are restored only when a non-empty list was saved; otherwise the
			// constructor's zeros remain.
			if (state.CooldownState != null && state.CooldownState.Count > 0)
			{
				_cooldownController.InitState(state.CooldownState);
			}
		}

		/// <summary>
		/// Stops both timers, which also zeroes their saved progress, unhooks pause events and
		/// returns the stranger to the pool.
		/// </summary>
		public void DeInit()
		{
			StopDecisionTimer();
			StopGenerationEventsTimer();

			Controller.OnPause -= OnHumanPause;
			Controller.OnResume -= OnHumanResume;

			if (_stranger != null)
			{
				_stranger.DeactivateStranger();
			}
		}

		/// <summary>
		/// WroteTime stamps the save so the next Init can count the gap as pause; the raw start
		/// time is saved, with pauses kept separately.
		/// </summary>
		public HumanBehaviourState GetState()
		{
			return new ReconBehaviourState()
			{
				Journal = Journal.GetState(),
				Type = Type,
				ReconStartTime = _reconStartTime,
				ReconStartRealTime = ReconStartRealTime,
				LastEvent = _last,
				NextEvent = _next,
				State = TheState.Value,
				Bag = Bag.GetState(),
				WroteTime = SystemDateTimer.CurrentDateTime.Ticks,
				TotalPauseTime = _totalReconPauseTime,
				DecisionTimeProgress = _decisionTimeProgress,
				PremeetingEnemyPos = _preMeetingEnemyPos,
				ReconEndTime = _reconEndTime,
				EndingState = _endingState.Value,
				ReconBagCapacity = _reconBagCapacity,
				GenerateEventsProgress = _generateEventsTimerProgress,
				CooldownState = _cooldownController.GetCooldownControllerState()
			};
		}

		/// <summary>
		/// Order matters: presenters feed the behaviour context, behaviours must exist before
		/// states switch to them, and the saved state is entered last.
		/// </summary>
		public void Activate()
		{
			EnsurePresenters();
			EnsureBehaviours();
			EnsureStates();

			EnsureInitState();
		}

		/// <summary>
		/// Entering None stops timers and the behaviour; the duration is then frozen so the trip
		/// stops advancing while inactive.
		/// </summary>
		public void Deactivate()
		{
			SetState(ReconStates.None);

			_reconEndTime = ReconDuration;

			if (_stranger != null)
			{
				_stranger.DeactivateStranger();
			}
		}

		#region IHumanBehaviour

		event Action IHumanBehaviour.OnFinished
		{
			add { OnFinished += value; }
			remove { OnFinished -= value; }
		}

		event Action IHumanBehaviour.OnFailed
		{
			add { OnFailed += value; }
			remove { OnFailed -= value; }
		}

		#endregion

		#endregion

		#region API

		/// <summary>
		/// During a meeting the recon must break away first, so it chases instead of walking home.
		/// </summary>
		public void Return()
		{
			if(TheState.Value == ReconStates.Meeting)
				SetState(ReconStates.Chase);
			else
				SetState(ReconStates.Returning);
		}

		public void CancelReturn()
		{
			SetState(ReconStates.RegularRecon);
		}

		public void SetPreJailState()
		{
			SetState(ReconStates.PreJail);	
		}
		
		public void SetPreHospitalState()
		{
			SetState(ReconStates.PreHospital);	
		}
		
		/// <summary>
		/// Marks the ending before moving the employee; the employees collection may be null, in
		/// which case only the ending changes.
		/// </summary>
		public void ToJail()
		{
			_endingState.Set(ReconEndingState.InJail);
			var employees = Game.Controller.User.Employees;
			if (employees != null)
			{
				employees.ToJail(Controller.Id);
			}
		}
		
		public void ToHospital()
		{
			_endingState.Set(ReconEndingState.InHospital);
			var employees = Game.Controller.User.Employees;
			if (employees != null)
			{
				employees.ToHospital(Controller.Id);
			}
		}

		/// <summary>
		/// Collects phrases of plain journal entries of the requested kind and keeps the newest
		/// eight; with eleven matches, the first three are dropped.
		/// </summary>
		public List<string> GetLastRegularInfos(RegularInfosType type)
		{
			var result = new List<string>();
			
			foreach (var entry in Journal.Entities)
			{
				if(entry.Event.Type != ReconEventTypes.NothingHapends )continue;

				var phrase = entry.Event.Info;
				if (type == RegularInfosType.CommonPhrase && _data.InfoData.IsPhraseIsCommon(phrase))
					result.Add(phrase);
				
				if (type == RegularInfosType.RarePhrase && _data.InfoData.IsPhraseIsRare(phrase))
					result.Add(phrase);
			}

			while (result.Count > kUsePreviousLog)
			{
				result.RemoveAt(0);
			}
			
			return result;
		}
		
		/// <summary>
		/// Looks only at the newest plain phrase; rare is tested before common, so a phrase in both
		/// sets counts as rare, and one in neither returns None.
		/// </summary>
		public RegularInfosType GetPreviousRegularInfoType()
		{
			RegularInfosType result = RegularInfosType.None;
			var lastRegularInfos = GetLastRegularInfos();
			
			if (lastRegularInfos.Count > 0)
			{
				var phrase = lastRegularInfos[lastRegularInfos.Count - 1];
				if (_data.InfoData.IsPhraseIsRare(phrase))
				{
					result = RegularInfosType.RarePhrase;
				}
				else if(_data.InfoData.IsPhraseIsCommon(phrase))
				{
					result = RegularInfosType.CommonPhrase;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Same as the filtered overload but keeps every plain phrase, still trimmed to the newest
		/// eight.
		/// </summary>
		public List<string> GetLastRegularInfos()
		{
			var result = new List<string>();
			
			foreach (var entry in Journal.Entities)
			{
				if(entry.Event.Type != ReconEventTypes.NothingHapends )continue;

				var phrase = entry.Event.Info;
				result.Add(phrase);
			}

			while (result.Count > kUsePreviousLog)
			{
				result.RemoveAt(0);
			}
			
			return result;
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Any behaviour-tree failure drops the whole recon into None, stopping its timers and
		/// behaviour.
		/// </summary>
		private void BehaviourFailed()
		{
			Debug.LogError("Recon state " + _state.Value + " has been failed.");
			SetState(ReconStates.None);
		}

		private void EnsurePresenters()
		{
			_presenter = Controller.GetPresenter();
			_pRecon = MonoSingleton<ViewController>.Instance.CityPresenter.Recon;
		}
		
		/// <summary>
		/// Meeting-related, return and pre-ending states are re-entered directly. A saved Fight or
		/// Chase is not replayed: its outcome is rolled at once and settled. Anything else,
		/// including None and Idle, restarts regular recon.
		/// </summary>
		private void EnsureInitState()
		{
			switch (_initState)
			{
				case ReconStates.PreMeeting:
				case ReconStates.Meeting:
				case ReconStates.Returning:
				case ReconStates.Returned:
				case ReconStates.PreJail:
				case ReconStates.PreHospital:
					SetState(_initState);
					break;
				case ReconStates.Fight:
					_isPositiveOutcome = _recon.HitFightPositiveOutcom(this);
					ProcessMeetOutcome(_last.Type);
					break;
				case ReconStates.Chase:
					_isPositiveOutcome = _recon.HitChasePositiveOutcom(this);
					ProcessMeetOutcome(_last.Type);
					break;
				default:
					SetState(ReconStates.RegularRecon);
					break;
			}
		}

		/// <summary>
		/// A positive result journals the win and resumes recon. A negative one stops the regular
		/// and idle states directly, since the active state may be Fight or Chase, freezes the
		/// duration, empties the bag and sends the employee toward jail for a cop or hospital for a
		/// gang.
		/// </summary>
		private void ProcessMeetOutcome(ReconEventTypes eType)
		{
			if (_isPositiveOutcome)
			{
				JournalMeeting(eType, MeetEventTypes.PositiveOutcome);
				SetState(ReconStates.RegularRecon);
			}
			else
			{
				var employees = DependencyResolver<IEmployeesController>.Resolve();
				if (eType == ReconEventTypes.MeetTheCop || eType == ReconEventTypes.MeetTheGang)
				{
					var reconState = _states[ReconStates.RegularRecon];
					if (reconState != null) reconState.Finish();
					var idleState = _states[ReconStates.Idle];
					if (idleState != null) idleState.Finish();
				}

				_reconEndTime = ReconDuration;
				Bag.Clear();
				
				if (eType == ReconEventTypes.MeetTheCop)
				{
					employees.PrepareToJail(Controller.Id, JailExitTime);
				}
				else if (eType == ReconEventTypes.MeetTheGang)
				{
					employees.PrepareToHospital(Controller.Id, JailExitTime);
				}
			}
		}

		/// <summary>
		/// Soft currency always goes into the bag. An item goes in only if there is room; a full
		/// bag writes a bag-full entry instead of the event itself. Afterwards the pending event
		/// becomes the last one and subscribers are notified.
		/// </summary>
		private void ApplyEvent(ReconEvent e)
		{
			if (e == null)
			{
				Debug.LogError("NextEvent == null");
				return;
			}

			var jurnal = true;

			if (e.Type == ReconEventTypes.GetSoftCurrency)
			{
				Bag.AddSoftCurrency(e.Amount);	
				Debug.LogFormat("[RECON] Added Currency {0}", e.Amount);
			}
			else if (e.Type == ReconEventTypes.GetItem)
			{
				if (Bag.IsFull)
				{
					JournalBagFull();
					jurnal = false;
				}
				else
				{
					if (e.ItemType == FindingItemTypes.UnlockedSeeds)
					{
						Bag.AddSeed(e.ItemId, e.Amount);
					}
					else 
					{
						Bag.AddItem(e.ItemId);
					}
				}

				Debug.LogFormat("[RECON] Added Item {0}", e.ItemId);
			}

			// Read after the bag changes but before the journal entry, so the entry and the
			// notification share one timestamp.
			var eTime = ReconDuration;
			
			if (jurnal)
			{
				var eReal = _recon.NowRealGame();
				Journal.AddEvent(e, eTime, eReal);
			}
			
			_last = _next;
			_next = null;

			if (ReconEventHappend != null) ReconEventHappend(e, eTime);
		}

		/// <summary>
		/// A zero timestamp means nothing was recorded, so no pause is added; otherwise the result
		/// is the ticks elapsed since that timestamp.
		/// </summary>
		private long CalculatePauseTimeBeforePreviousSession(long wroteTime)
		{
			if (wroteTime == 0)
				return 0;

			var pauseTime = SystemDateTimer.CurrentDateTime.Ticks - wroteTime;
			return pauseTime;
		}

		/// <summary>
		/// hasPassed resumes a partly elapsed timer. If the recon is already paused, both timers
		/// are paused right away so a state entered during a pause does not run.
		/// </summary>
		public void StartDecisionTimer(float duration, float hasPassed)
		{
			_decisionTimer.Start(duration, hasPassed);
			_decisionTimer.OnTimeChangedEvent += OnDecisionTimerUpdate;
			_decisionTimer.OnTimerEndedEvent += OnDecisionTimerEnd;
			_decisionTimer.OnTimerStoppedEvent += OnDecisionTimerStop;

			if (_isPaused)
			{
				_generateEventsTimer.Pause();
				_decisionTimer.Pause();
			}
		}

		/// <summary>
		/// Zeroing progress means a later restart begins from the full decision time.
		/// </summary>
		public void StopDecisionTimer()
		{
			_decisionTimer.Stop();
			_decisionTimeProgress = 0;
		}

		private void SaveEnemyPos()
		{
			// Only a live stranger has a position to save; otherwise the previous value is kept.
			if (_stranger != null && _stranger.Stranger != null)
			{
				SaveEnemyPos(_stranger.Stranger.Controller.Position.Value);
			}
		}

		private void SaveEnemyPos(Vector3 pos)
		{
			_preMeetingEnemyPos = pos;
		}

		private void OnDecisionTimerUpdate(float dt)
		{
			_decisionTimeProgress = _decisionTimer.CurrentTime;
		}

		/// <summary>
		/// Unhooks all three handlers so a later StartDecisionTimer can subscribe again without
		/// duplicates; stopping routes here too.
		/// </summary>
		private void OnDecisionTimerEnd()
		{
			_decisionTimer.OnTimerEndedEvent -= OnDecisionTimerEnd;
			_decisionTimer.OnTimeChangedEvent -= OnDecisionTimerUpdate;
			_decisionTimer.OnTimerStoppedEvent -= OnDecisionTimerStop;
			_decisionTimeProgress = 0;
		}

		private void OnDecisionTimerStop()
		{
			OnDecisionTimerEnd();
		}

		#region Pause/Resume

		private void OnHumanPause()
		{
			_pauseWroteTime = SystemDateTimer.CurrentDateTime.Ticks;
		}

		/// <summary>
		/// Adds the span since the pause began to the pause total, which moves ReconStartTime
		/// forward by that span.
		/// </summary>
		private void OnHumanResume()
		{
			_pauseTime = CalculatePauseTimeBeforePreviousSession(_pauseWroteTime);
			_totalReconPauseTime += _pauseTime;

			_pauseWroteTime = 0;
			_pauseTime = 0;
		}

		/// <summary>
		/// Snapshots the duration before setting the flag, so ReconDuration returns the frozen
		/// value from then on.
		/// </summary>
		public void PausedReconTimer()
		{
			OnHumanPause();
			if (_decisionTimer.IsRunning)
			{
				_decisionTimer.Pause();
			}
			if (_generateEventsTimer.IsRunning)
			{
				_generateEventsTimer.Pause();
			}
			_timeDurationInPause = ReconDuration;
			_isPaused = true;
		}
		
		/// <summary>
		/// Closes the pause first, then clears the flag and the snapshot so the live duration
		/// continues from the shifted start time.
		/// </summary>
		public void ResumeReconTimer()
		{
			if (_decisionTimer.isPaused)
			{
				_decisionTimer.Resume();
			}
			if (_generateEventsTimer.isPaused)
			{
				_generateEventsTimer.Resume();
			}
			OnHumanResume();
			_isPaused = false;
			_timeDurationInPause = 0;
		}

		#endregion

		#region Events

		/// <summary>
		/// The end handler added here resets progress to zero; states that add their own end
		/// handler afterwards run after that reset.
		/// </summary>
		public void StartGenerationEventsTimer(float duration, float hasPassed)
		{
			_generateEventsTimer.Start(duration, hasPassed);
			_generateEventsTimer.OnTimerEndedEvent += OnGenerationEventsTimerEnd;
			_generateEventsTimer.OnTimeChangedEvent += OnGenerationEventsTimerUpdate;
			_generateEventsTimer.OnTimerStoppedEvent += OnGenerationEventsTimerStop;
		}

		public void StopGenerationEventsTimer()
		{
			_generateEventsTimer.Stop();
			_generateEventsTimerProgress = 0;
		}

		private void OnGenerationEventsTimerUpdate(float time)
		{
			_generateEventsTimerProgress = _generateEventsTimer.CurrentTime;
		}

		/// <summary>
		/// Unsubscribes its own handlers so the next start does not stack them.
		/// </summary>
		private void OnGenerationEventsTimerEnd()
		{
			_generateEventsTimer.OnTimerEndedEvent -= OnGenerationEventsTimerEnd;
			_generateEventsTimer.OnTimeChangedEvent -= OnGenerationEventsTimerUpdate;
			_generateEventsTimer.OnTimerStoppedEvent -= OnGenerationEventsTimerStop;
			_generateEventsTimerProgress = 0;
		}

		private void OnGenerationEventsTimerStop()
		{
			OnGenerationEventsTimerEnd();
		}

		#endregion

		#region Journal

		/// <summary>
		/// Meeting outcomes are journaled as plain entries whose text depends on whether a cop or a
		/// gang was met; other event types leave the text null.
		/// </summary>
		private void JournalMeeting(ReconEventTypes type, MeetEventTypes meetingType)
		{
			var eRecon = new ReconEvent(ReconEventTypes.NothingHapends);
			string text = null;
			if (type == ReconEventTypes.MeetTheCop)
			{
				text = _data.InfoData.GetMeetCopInfo(meetingType);
			}
			else if (type == ReconEventTypes.MeetTheGang)
			{
				text = _data.InfoData.GetMeetGangInfo(meetingType);
			}
			eRecon.Info = text;

			Journal.AddEvent(eRecon, ReconDuration, _recon.NowRealGame());
			Debug.LogFormat("JournalMeeting - recon event type {0}, meet event type {1}, phrase: {2}", type, meetingType, text);
		}

		/// <summary>
		/// The bag-full text is chosen with the recent plain phrases as input.
		/// </summary>
		private void JournalBagFull()
		{
			var eRecon = new ReconEvent(ReconEventTypes.NothingHapends);
			
			var lastRegularInfos = GetLastRegularInfos();
			eRecon.Info = _data.InfoData.GetInventoryFullInfo(lastRegularInfos);

			Journal.AddEvent(eRecon, ReconDuration, _recon.NowRealGame());
		}

		/// <summary>
		/// Stamped with the start real time, since it runs while the trip is being created.
		/// </summary>
		private void JournalStartRecon()
		{
			var eRecon = new ReconEvent(ReconEventTypes.NothingHapends);
			eRecon.Info = _data.InfoData.GetReconStartInfo();

			Journal.AddEvent(eRecon, ReconDuration, ReconStartRealTime);
		}
		#endregion

		#endregion

		#region Cooldown

		public List<ReconEventTypes> GetFreeEvents()
		{
			return _cooldownController.GetFreeEvents();
		}

		public bool IsEventFree(ReconEventTypes type)
		{
			return _cooldownController.IsEventFree(type);
		}
		
		/// <summary>
		/// Ticks down every counter and then sets this type's new cooldown.
		/// </summary>
		public void HappenedEvent(ReconEventTypes type)
		{
			_cooldownController.HappendEvent(type);
		}
		#endregion
		
		#region Behaviours

		/// <summary>
		/// Each nested behaviour loads its tree from the pool by resource key and shares the
		/// recon's context.
		/// </summary>
		private class IdleBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_idle_bt";
			public IdleBehavior(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		private class PreJailHospitalBehaviour : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_jail_hospital_bt";
			public PreJailHospitalBehaviour(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		private class InHouseBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_inhouse_bt";
			public InHouseBehavior(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		private class MovingBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_moving_bt";
			public MovingBehavior(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		private class PreMeetingBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_pre_meeting_bt";
			public PreMeetingBehavior(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		private class MeetingBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_meeting_bt";
			public MeetingBehavior(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		private class ReturningBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_returning_bt";
			public ReturningBehavior(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		private class ChaseBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "crew_recon_chase_bt";
			public ChaseBehavior(HumanPresenter humanPresenter, DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		#endregion

		#region States [behaviours]

		/// <summary>
		/// Base for the recon state machine; SetState calls Start then Execute on entry and Finish
		/// on exit.
		/// </summary>
		private abstract class State
		{
			protected readonly CrewReconBehaviour _behaviour;
			protected readonly Scheduler _scheduler;

			protected State(CrewReconBehaviour behaviour)
			{
				_behaviour = behaviour;
				_scheduler = _behaviour._scheduler;
			}

			public abstract ReconStates Type { get; }

			public virtual void Start()
			{
			}

			public virtual void Execute()
			{
			}

			public virtual void Finish()
			{
			}
		}

		private class NoneState : State
		{
			public NoneState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.None; }
			}

			/// <summary>
			/// Clears the behaviour and stops both timers, so the recon stands still with no
			/// pending timing.
			/// </summary>
			public override void Start()
			{
				_behaviour.BehaviourState = BehaviourStates.None;
				_behaviour.StopDecisionTimer();
				_behaviour.StopGenerationEventsTimer();
			}
		}

		private class IdleState : State
		{
			public IdleState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.Idle; }
			}

			/// <summary>
			/// Clears any leftover generation handler, faces the character forward, then schedules
			/// the next event.
			/// </summary>
			public override void Start()
			{
				StopGenerationTimer();

				_behaviour.BehaviourState = BehaviourStates.Idle;
				_behaviour._presenter.Orientation.Set(HumanUtilities.Orientation.LeftFront);

				// SetState has already stored Idle when this runs.
				if (_behaviour.TheState.Value == ReconStates.Returning || _behaviour.TheState.Value == ReconStates.Returned)
					return;

				UpdateEvents();
			}

			public override void Finish()
			{
				if (_behaviour._generateEventsTimer.IsRunning)
				{
					_behaviour.StopGenerationEventsTimer();
				}
			}

			/// <summary>
			/// A cop or gang event goes straight to the pre-meeting. Any other event waits for the
			/// generation timer, resuming its saved progress; the handler is removed before it is
			/// added so it is never attached twice.
			/// </summary>
			private void UpdateEvents()
			{
				ReconEvent next = _behaviour._recon.GenerateEvent(_behaviour, _behaviour.EventUpdateTime, 0);

				_behaviour._next = next;
					
				if (_behaviour._next.Type == ReconEventTypes.MeetTheCop || _behaviour._next.Type == ReconEventTypes.MeetTheGang)
				{
					_behaviour.SetState(ReconStates.PreMeeting);
				}
				else
				{
					if (_behaviour._generateEventsTimer.IsRunning)
					{
						_behaviour.StopGenerationEventsTimer();
					}
					_behaviour.StartGenerationEventsTimer(_behaviour.EventUpdateTime,_behaviour._generateEventsTimerProgress);
					_behaviour._generateEventsTimer.OnTimerEndedEvent -= ApplyEvent;
					_behaviour._generateEventsTimer.OnTimerEndedEvent += ApplyEvent;
				}
			}

			/// <summary>
			/// Once the waited event is applied, the recon resumes regular movement.
			/// </summary>
			private void ApplyEvent()
			{
				_behaviour._generateEventsTimer.OnTimerEndedEvent -= ApplyEvent;
				_behaviour.ApplyEvent(_behaviour._next);

				_behaviour.SetState(ReconStates.RegularRecon);
			}
			
			private void StopGenerationTimer()
			{
				_behaviour.StopGenerationEventsTimer();
				_behaviour._generateEventsTimer.OnTimerEndedEvent -= ApplyEvent;
			}
		}

		private class RegularState : State
		{
			private int _movingIndex;

			public RegularState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.RegularRecon; }
			}

			/// <summary>
			/// Picks the next movement variant before the first event is scheduled.
			/// </summary>
			public override void Start()
			{
				StopGenerationTimer();

				_behaviour.BehaviourState = GetMovingBehaviourState();

				UpdateEvents();
			}

			/// <summary>
			/// Ends any stranger and stops the generation timer so no event fires after leaving the
			/// state.
			/// </summary>
			public override void Finish()
			{
				_behaviour._stranger.End();

				if (_behaviour._generateEventsTimer.IsRunning)
				{
					_behaviour.StopGenerationEventsTimer();
				}
			}

			/// <summary>
			/// Same scheduling as the idle state; a cop or gang event switches to PreMeeting at
			/// once, so the generation timer never runs for it.
			/// </summary>
			private void UpdateEvents()
			{
				ReconEvent next = _behaviour._recon.GenerateEvent(_behaviour, _behaviour.EventUpdateTime, 0);

				_behaviour._next = next;
					
				if (_behaviour._next.Type == ReconEventTypes.MeetTheCop || _behaviour._next.Type == ReconEventTypes.MeetTheGang)
				{
					_behaviour.SetState(ReconStates.PreMeeting);
				}
				else
				{
					if (_behaviour._generateEventsTimer.IsRunning)
					{
						_behaviour.StopGenerationEventsTimer();
					}
					_behaviour.StartGenerationEventsTimer(_behaviour.EventUpdateTime, _behaviour._generateEventsTimerProgress);
					_behaviour._generateEventsTimer.OnTimerEndedEvent -= ApplyEvent;
					_behaviour._generateEventsTimer.OnTimerEndedEvent += ApplyEvent;
				}
			}

			/// <summary>
			/// Forms the regular loop: apply the event, pick the next movement, and generate the
			/// next event.
			/// </summary>
			private void ApplyEvent()
			{
				_behaviour._generateEventsTimer.OnTimerEndedEvent -= ApplyEvent;
				_behaviour.ApplyEvent(_behaviour._next);

				_behaviour.BehaviourState = GetMovingBehaviourState();

				UpdateEvents();
			}

			/// <summary>
			/// Counter is incremented first, so calls one and two give Moving and call three gives
			/// InHouse, then the cycle repeats.
			/// </summary>
			private BehaviourStates GetMovingBehaviourState()
			{
				_movingIndex++;
				if (_movingIndex % 3 == 0)
					return BehaviourStates.InHouse;
				return BehaviourStates.Moving;
			}
			private void StopGenerationTimer()
			{
				_behaviour.StopGenerationEventsTimer();
				_behaviour._generateEventsTimer.OnTimerEndedEvent -= ApplyEvent;
			}
		}

		private class PreMeetingState : State
		{
			/// <summary>
			/// Copy of the pending event taken at Start; it is applied only when both sides are
			/// ready.
			/// </summary>
			private ReconEvent _next;

			private bool _strangerReadyToMeeting;
			private bool _meReadyToMeeting;

			public PreMeetingState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.PreMeeting; }
			}

			/// <summary>
			/// The stranger spawns at the police spawn point nearest the recon and walks to a spot
			/// offset from the closest waypoint, while the recon walks to the waypoint itself. The
			/// OnFinished hook is added after the behaviour switch so it lands on the pre-meeting
			/// behaviour.
			/// </summary>
			public override void Start()
			{
				_next = _behaviour._next;
				_strangerReadyToMeeting = false;
				_meReadyToMeeting = false;

				var myPos = _behaviour.Controller.Position.Value;
				var spawnPoint = _behaviour._pRecon.FindClosestPoliceSpawnpoint(myPos).CenterPosition;

				var waypoint = _behaviour._pRecon.FindClosestPoliceWaypoints(spawnPoint);
				
				var enemyPos = waypoint.CenterPosition;
				
				var strangerPreMeetingPos = enemyPos - _behaviour._data.Meeting.MeetingPositionOffset;


				_behaviour._stranger.PrepareMeeting(_behaviour._next.Type, spawnPoint, strangerPreMeetingPos, Stranger_PreMeetingCallback);
				_behaviour.SaveEnemyPos(strangerPreMeetingPos);

				_behaviour._behaviourContext.Set("TargetPos", enemyPos);
				
				var standbyPoint = _behaviour._pRecon.GetStandbyPointByTransform(waypoint.transform);

				var stranger = _behaviour._stranger.Stranger.Presenter;
				// The standby point found from the waypoint is reserved for the stranger only when
				// one exists; null is still stored so later readers can skip it.
				if (standbyPoint != null)
				{
					waypoint.StandbyPoint.ReserveForHuman(stranger);
				}
					
				_behaviour._behaviourContext.Set("StandbyPoint", standbyPoint);
				
				_behaviour.BehaviourState = BehaviourStates.PrepareMeeting;
				
				_behaviour._currentBehaviour.OnFinished += Behaviour_OnFinished;
			}

			/// <summary>
			/// Marks the recon as arrived and places the stranger on the standby point; if the
			/// stranger has not arrived yet, the recon idles while it waits.
			/// </summary>
			private void Behaviour_OnFinished()
			{
				_behaviour._currentBehaviour.OnFinished -= Behaviour_OnFinished;
				
				_meReadyToMeeting = true;
				
				var stranger = _behaviour._stranger.Stranger.Presenter;
				var standbyPoint = _behaviour._behaviourContext.Evaluate<StandbyPoint>("StandbyPoint");
				if (standbyPoint != null)
				{
					standbyPoint.SetHuman(stranger);
				}
				
				if (TryStartMeeting() == false)
				{
					_behaviour.BehaviourState = BehaviourStates.Idle;
				}
			}

			public override void Finish()
			{
				_behaviour._currentBehaviour.OnFinished -= Behaviour_OnFinished;
			}

			/// <summary>
			/// Mirror of the recon's arrival: the stranger idles if the recon is still walking.
			/// </summary>
			private void Stranger_PreMeetingCallback()
			{
				_strangerReadyToMeeting = true;

				if (TryStartMeeting() == false)
				{
					_behaviour._stranger.Idle();
				}
			}

			/// <summary>
			/// Runs only after both flags are set, whichever callback arrives second.
			/// </summary>
			private bool TryStartMeeting()
			{
				if (_strangerReadyToMeeting == false)
					return false;
				
				if (_meReadyToMeeting == false)
					return false;
				
				// The event is applied first, so the meeting reads this event as the last one.
				_behaviour.ApplyEvent(_next);
				_behaviour.SetState(ReconStates.Meeting);

				return true;
			}
		}

		private class MeetingState : State
		{
			public MeetingState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.Meeting; }
			}

			/// <summary>
			/// Resumes the decision timer from saved progress; if it runs out before the player
			/// reacts, the meeting turns into a fight.
			/// </summary>
			public override void Start()
			{
				_behaviour.StartDecisionTimer(_behaviour.MeetingDecisionTime, _behaviour._decisionTimeProgress);
				_behaviour._decisionTimer.OnTimerEndedEvent += DecisionCallback;
				_behaviour.BehaviourState = BehaviourStates.Meeting;
				
				_behaviour._stranger.Meeting(_behaviour._last.Type);
				
				_behaviour.SaveEnemyPos();
			}

			/// <summary>
			/// Any exit from the meeting rolls the fight outcome, so FightState and a Chase that
			/// falls through both settle on a known result; the standby point is released.
			/// </summary>
			public override void Finish()
			{
				if (_behaviour._decisionTimer.IsRunning)
				{
					StopDecisionTimer();
				}
				
				_behaviour._isPositiveOutcome = _behaviour._recon.HitFightPositiveOutcom(_behaviour);
				var standbyPoint = _behaviour._behaviourContext.Evaluate<StandbyPoint>("StandbyPoint");
				if (standbyPoint != null)
				{
					standbyPoint.RemoveHuman();
				}
			}

			private void DecisionCallback()
			{
				_behaviour._decisionTimer.OnTimerEndedEvent -= DecisionCallback;
				_behaviour.SetState(ReconStates.Fight);
			}

			private void StopDecisionTimer()
			{
				_behaviour.StopDecisionTimer();
				_behaviour._decisionTimer.OnTimerEndedEvent -= DecisionCallback;
			}
		}

		private class ChaseState : State
		{
			private ReconEventTypes _eType;
			private uint? _chaseSchedule;

			public ChaseState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.Chase; }
			}

			/// <summary>
			/// Rolls the escape result, then runs toward the nearest chase waypoint in the facing
			/// direction. The duration is the walk time capped by the regular chase limit: a
			/// twelve-second walk with an eight-second cap gives eight.
			/// </summary>
			public override void Start()
			{
				_eType = _behaviour._last.Type;
				_behaviour._isPositiveOutcome = _behaviour._recon.HitChasePositiveOutcom(_behaviour);

				var position = _behaviour.Controller.Position.Value;
				var angle = HumanUtilities.Orientation.ToVector(_behaviour._presenter.Orientation.Value);
				var chasePos = _behaviour._pRecon.FindClosestChaseWaypoint(position, angle);
				var targetPos = chasePos.CenterPosition;
				
				var movement = _behaviour._presenter.HumanMovementComponent;
				var duration = movement.GetWalkTimeToPoint(targetPos);
				duration = Mathf.Min(duration, _behaviour.RegularChaseDuration);
				
				// The stranger is told it succeeds exactly when the recon's escape fails.
				_behaviour._stranger.Chase(_behaviour._presenter, !_behaviour._isPositiveOutcome, duration);
				_behaviour._behaviourContext.Set("TargetPos", targetPos);
				
				// The callback can come from the timer or from the chase behaviour finishing,
				// whichever is first; Unsubscribe cancels the other.
				_chaseSchedule = _scheduler.Schedule(ChaseCallback, duration);
				_behaviour.BehaviourState = BehaviourStates.Chase;
				_behaviour._currentBehaviour.OnFinished += ChaseCallback;

				_behaviour.JournalMeeting(_eType, MeetEventTypes.Runaway);
			}

			public override void Finish()
			{
				Unsubscribe();
			}

			/// <summary>
			/// An escape ends the stranger and resumes recon through ProcessMeetOutcome; a failed
			/// escape leads to a fight, with _isPositiveOutcome still false.
			/// </summary>
			private void ChaseCallback()
			{
				Unsubscribe();
				if (_behaviour._isPositiveOutcome)
				{
					_behaviour._stranger.End();
					_behaviour.ProcessMeetOutcome(_eType);
				}
				else
				{
					_behaviour.SetState(ReconStates.Fight);
				}
			}

			private void Unsubscribe()
			{
				if (_chaseSchedule != null)
				{
					_scheduler.UnSchedule(_chaseSchedule.Value);
				}
				_chaseSchedule = null;
				_behaviour._currentBehaviour.OnFinished -= ChaseCallback;
			}
		}

		private class FightState : State
		{
			private ReconEventTypes _eType;
			private uint? _fightSchedule;

			public FightState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type { get { return ReconStates.Fight; } }

			/// <summary>
			/// Stops the recon in place and starts the fight visual, settles the fight after
			/// MeetingFightTime, and removes the stranger after three frame-lengths of delay.
			/// </summary>
			public override void Start()
			{
				_eType = _behaviour._last.Type;
				_behaviour._stranger.Fight(_behaviour.Controller);
				_fightSchedule = _scheduler.Schedule(FightCallback, _behaviour.MeetingFightTime);
				_behaviour._presenter.HumanMovementComponent.StopMove();
				_behaviour.BehaviourState = BehaviourStates.Fighting;
				
				_scheduler.Schedule(DeactivateStranger, Time.deltaTime * 3);
			}

			/// <summary>
			/// Cancels a pending fight result if the state is left early and removes the stranger.
			/// </summary>
			public override void Finish()
			{
				if (_fightSchedule != null)
				{
					_scheduler.UnSchedule(_fightSchedule.Value);
				}
				DeactivateStranger();
			}

			/// <summary>
			/// Uses the outcome rolled earlier by MeetingState.Finish, ChaseState or
			/// EnsureInitState; a loss adds two journal entries after the bag is emptied.
			/// </summary>
			private void FightCallback()
			{
				_behaviour.ProcessMeetOutcome(_eType);
				if (_behaviour._isPositiveOutcome == false)
				{
					_behaviour.JournalMeeting(_eType, MeetEventTypes.NegativeOutcome);
					_behaviour.JournalMeeting(_eType, MeetEventTypes.WentToBuilding);
					Debug.Log("Negative outcome for " + _behaviour.Controller.Id);
				}
			}

			private void DeactivateStranger()
			{
				_behaviour._stranger.DeactivateStranger();
			}
		}
		
		private class ReturningState : State
		{
			public ReturningState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.Returning; }
			}

			/// <summary>
			/// Removes any stranger before walking home; reaching home moves to Returned.
			/// </summary>
			public override void Start()
			{
				_behaviour._stranger.End();
				
				_behaviour.BehaviourState = BehaviourStates.Returning;
				_behaviour._currentBehaviour.OnFinished += Behaviour_OnFinished;
			}

			public override void Finish()
			{
				_behaviour._currentBehaviour.OnFinished -= Behaviour_OnFinished;
			}

			private void Behaviour_OnFinished()
			{
				_behaviour.SetState(ReconStates.Returned);
			}
		}
		
		private class ReturnedState : State
		{
			public ReturnedState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.Returned; }
			}

			/// <summary>
			/// Writes the closing journal entry, marks success and freezes the duration, then idles
			/// facing forward.
			/// </summary>
			public override void Start()
			{
				var eRecon = new ReconEvent(ReconEventTypes.NothingHapends);
				eRecon.Info = _behaviour._data.InfoData.GetReconEndInfo();
				
				_behaviour.Journal.AddEvent(eRecon, _behaviour.ReconDuration, _behaviour._recon.NowRealGame());
				
				_behaviour._endingState.Set(ReconEndingState.Success);
				_behaviour._reconEndTime = _behaviour.ReconDuration;
				
				_behaviour._presenter.Orientation.Set(HumanUtilities.Orientation.LeftFront);
				_behaviour.BehaviourState = BehaviourStates.Idle;
			}
		}

		private class PreJailState : State
		{
			public PreJailState(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.PreJail; }
			}
			/// <summary>
			/// Only switches the behaviour tree; the ending itself is recorded by ToJail.
			/// </summary>
			public override void Start()
			{
				_behaviour.BehaviourState = BehaviourStates.PreJail;
			}
		}
		
		private class PreHospitalJail : State
		{
			public PreHospitalJail(CrewReconBehaviour behaviour) : base(behaviour)
			{
			}

			public override ReconStates Type
			{
				get { return ReconStates.PreHospital; }
			}
			/// <summary>
			/// Only switches the behaviour tree; the ending itself is recorded by ToHospital.
			/// </summary>
			public override void Start()
			{
				_behaviour.BehaviourState = BehaviourStates.PreHospital;
			}
		}
		#endregion [behaviours]

		#region Facades

		/// <summary>
		/// Owns the single stranger a recon can meet, spawning it on demand and removing it by
		/// dying or by returning it to the human pool.
		/// </summary>
		private class StrangerFacade
		{
			private ReconStaticData _data;
			private ReconFightVisualizer _fightVisual;

			private CrewReconBehaviour _behaviour;

			/// <summary>
			/// Halved when used, placing the fight visual at (-0.1, 2.4, 0) from the fighter.
			/// </summary>
			private readonly Vector3 _fightVisualOffset = new Vector3(-.2f, 4.8f, 0);

			public StrangerFacade()
			{
			}

			public PolicemanBehaviour Stranger { get; private set; }

			public void Init(CrewReconBehaviour behaviour)
			{
				_data = Game.Controller.StaticData.Recon;
				_behaviour = behaviour;
			}

			/// <summary>
			/// Reuses an existing stranger, so calling this twice does not spawn a second one.
			/// </summary>
			public void PrepareMeeting(ReconEventTypes type, Vector3 spawnPoint, Vector3 targetPos, Action callback)
			{
				if (Stranger == null)
					Stranger = CreateStranger(spawnPoint, type);

				Stranger.PrepareMeeting(targetPos, callback);
			}

			public void Idle()
			{
				if (Stranger != null)
					Stranger.Idle();
			}

			/// <summary>
			/// After a reload straight into Meeting no stranger exists, so one is spawned at the
			/// saved enemy position and sent toward the recon.
			/// </summary>
			public void Meeting(ReconEventTypes type)
			{
				if (Stranger == null)
					PrepareMeeting(type, _behaviour._preMeetingEnemyPos, _behaviour.Controller.Position.Value, null);

				if (Stranger == null)
					throw new InvalidOperationException("Failed to prepare for meeting");
				
				Stranger.Meeting();
			}

			/// <summary>
			/// End kills the stranger in place, whereas DeactivateStranger hands it back to the
			/// pool; both clear the reference.
			/// </summary>
			public void End()
			{
				if (_fightVisual)
					_fightVisual.End();
				
				if (Stranger != null)
					Stranger.Die();
				
				Stranger = null;
			}

			public void DeactivateStranger()
			{
				if (Stranger == null) return;

				MonoSingleton<ViewController>.Instance.HumanPoolPresenter.DeactivateHuman(Stranger.Presenter, true);
				Stranger = null;
			}

			/// <summary>
			/// Chase and Fight require a stranger prepared earlier and throw otherwise.
			/// </summary>
			public void Chase(HumanPresenter target, bool success, float time)
			{
				CheckStranger();
				Stranger.Chase(target, success, time);
			}

			public void Fight(IHuman human)
			{
				CheckStranger();
				Stranger.Fight();

				EnsureFightVisual();
				_fightVisual.transform.position = human.Position.Value + _fightVisualOffset / 2;
				_fightVisual.Begin();
			}

			/// <summary>
			/// Cop and gang events pick different static data, but both strangers are spawned as
			/// non-interactive, non-draggable enemies with the policeman post; the result is null
			/// if the created behaviour is not a PolicemanBehaviour.
			/// </summary>
			private PolicemanBehaviour CreateStranger(Vector3 spawnPoint, ReconEventTypes type)
			{
				PolicemanBehaviour result = null;
				IHuman agent = null;

				if(type == ReconEventTypes.MeetTheCop)
				{
					agent = HumanEntity.Create(_data.Humans.PolicemanState, _data.Humans.PolicemanType, null);
					agent.SetSuit(_data.Humans.PolicemanSuit);
				}
				else if(type == ReconEventTypes.MeetTheGang)
				{
					agent = HumanEntity.Create(_data.Humans.GangmemberState, _data.Humans.GangmemberType, null);
					agent.SetSuit(_data.Humans.GangmemberSuit);
				}

				var presenter = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.CreateHuman(agent);
				presenter.Controller.Type.Recognition = HumanCharacteristic.Recognition.ReconEnemy;
				MonoSingleton<ViewController>.Instance.HumanPoolPresenter.ActivateHuman(presenter);

				presenter.Controller.SetEnabled(true);
				presenter.IsInteractive.Set(false);
				presenter.SetDraggable(false);
				agent.Position.Set(spawnPoint);
				agent.SetPost(HumanCharacteristic.Post.Policeman);

				result = agent.Behaviour as PolicemanBehaviour;
				
				return result;
			}

			/// <summary>
			/// The visualizer is instantiated once per facade and reused for later fights.
			/// </summary>
			private void EnsureFightVisual()
			{
				if (_fightVisual != null) return;

				var prefab = MonoSingleton<ViewController>.Instance.CityPresenter.Recon.FightVisualizerPrefab;
				var obj = UnityEngine.Object.Instantiate(prefab.gameObject);
				_fightVisual = obj.GetComponent<ReconFightVisualizer>();
			}

			private void CheckStranger()
			{
				if (Stranger == null) throw new InvalidOperationException("Meeting with Stranger was not prepared");
			}
		}
		#endregion [facades]
		
		#region CooldownController

		/// <summary>
		/// Tracks, per event type, how many further events must happen before that type is free
		/// again.
		/// </summary>
		private class CooldownController
		{
			private ReconController _reconController;
			private CrewReconBehaviour _human;
			
			private Dictionary<ReconEventTypes, int> _eventCooldownCounters = new Dictionary<ReconEventTypes, int>();


			public CooldownController(ReconController reconController, CrewReconBehaviour human)
			{
				_eventCooldownCounters[ReconEventTypes.None] = 0;
				_eventCooldownCounters[ReconEventTypes.NothingHapends] = 0;
				_eventCooldownCounters[ReconEventTypes.MeetTheCop] = 0;
				_eventCooldownCounters[ReconEventTypes.MeetTheGang] = 0;
				_eventCooldownCounters[ReconEventTypes.GetItem] = 0;
				_eventCooldownCounters[ReconEventTypes.GetSoftCurrency] = 0;

				_reconController = reconController;
				_human = human;
			}

			/// <summary>
			/// Saves counters in enum declaration order; InitState reads them back in the same
			/// order, so the list has no keys of its own.
			/// </summary>
			public List<int> GetCooldownControllerState()
			{
				var cooldownState = new List<int>();
				var types = (ReconEventTypes[])System.Enum.GetValues(typeof(ReconEventTypes));
				for (var i = 0; i < types.Length; i++)
				{
					cooldownState.Add(_eventCooldownCounters[types[i]]);
				}

				return cooldownState;
			}

			public void InitState(List<int> state)
			{
				var types = (ReconEventTypes[])System.Enum.GetValues(typeof(ReconEventTypes));
				// Stops at the shorter of the two lengths, so a short list leaves the remaining
				// counters unchanged.
				for (var i = 0; i < state.Count && i < types.Length; i++)
				{
					_eventCooldownCounters[types[i]] = state[i];
				}
			}

			/// <summary>
			/// Free means the counter has reached zero.
			/// </summary>
			public bool IsEventFree(ReconEventTypes types)
			{
				bool result = false || _eventCooldownCounters[types] == 0;
				return result;
			}

			public List<ReconEventTypes> GetFreeEvents()
			{
				var result = new List<ReconEventTypes>();
				
				foreach (KeyValuePair<ReconEventTypes, int> cooldownCounter in _eventCooldownCounters)
				{
					if (IsEventFree(cooldownCounter.Key))
					{
						result.Add(cooldownCounter.Key);
					}
				}
				
				return  result;
			}

			/// <summary>
			/// Decrements all counters first, then sets the new one. With Cop at 2 and Gang at 0, a
			/// GetItem with cooldown 3 leaves Cop 1, Gang 0 and GetItem 3.
			/// </summary>
			public void HappendEvent(ReconEventTypes types)
			{
				UpdateCooldownForEvents();
				
				var cooldown = _reconController.GetCooldownForReconEventPeople(types, _human.Type, _human.Controller);
				_eventCooldownCounters[types] = cooldown;
			}

			private void UpdateCooldownForEvents()
			{
				var types = (ReconEventTypes[])System.Enum.GetValues(typeof(ReconEventTypes));
				for (var i = 0; i < types.Length; i++)
				{
					var cooldown = _eventCooldownCounters[types[i]];
					cooldown--;
					// Counters floor at zero instead of going negative.
					if (cooldown < 0)
						cooldown = 0;
					_eventCooldownCounters[types[i]] = cooldown;
				}
			}
		}
		
		#endregion
	}

}
