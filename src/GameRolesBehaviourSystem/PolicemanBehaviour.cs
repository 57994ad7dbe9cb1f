/*
 * Drives a policeman through behaviour-tree states, and walks humans along waypoint routes.
 * ReconRouteController stores a waypoint array and listens for changes to the movement component's
 * target waypoint. Each time that target becomes null, it assigns the next route entry. It
 * unsubscribes when a waypoint outside the route appears or the route runs out. PolicemanBehaviour
 * builds one behaviour per state on first activation, all sharing a single DynamicContext, and
 * each state change deactivates the old behaviour and activates the new one. Inject must come
 * before Activate, and Activate before any state change; a finished or failed behaviour returns
 * the policeman to Idle and then runs the pending callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using Core.Data;
using PathfindingSystem;

public class ReconRouteController
{
	private HumanPresenter _humanPresenter;
	private WaypointController[] _route;
	/// <summary>
	/// Reset to 0 by SetRoute and incremented by SetNextWaypoint before each assignment.
	/// </summary>
	private int _cuurentIndex;

	public ReconRouteController(HumanPresenter human)
	{
		_humanPresenter = human;
	}
	
	public WaypointController[] Route
	{
		get => _route;
		// Assigning a null or empty array is ignored, keeping the old route, index and
		// subscription.
		set => SetRoute(value);
	}

	public void Enable()
	{
		// Removing before adding stops a repeated Enable from subscribing the handler twice, so
		// one target change cannot advance the route two steps.
		_humanPresenter.HumanMovementComponent.TargetWaypoint.ValueChanged -= Waypoint_OnValueChanged;
		_humanPresenter.HumanMovementComponent.TargetWaypoint.ValueChanged += Waypoint_OnValueChanged;
	}

	public void Disable()
	{
		_humanPresenter.HumanMovementComponent.TargetWaypoint.ValueChanged -= Waypoint_OnValueChanged;
	}
	
	/// <summary>
	/// A non-null target outside the route means something else has redirected the human, so the
	/// controller lets go. A non-null target inside the route is left alone, and a null target is
	/// the cue to assign the next entry.
	/// </summary>
	private void Waypoint_OnValueChanged(WaypointController waypointController)
	{
		if (waypointController != null)
		{
			if (!_route.Contains(waypointController))
			{
				Disable();
			}
			
			return;
		}
	
		SetNextWaypoint();
	}

	private void SetRoute(WaypointController[] routePoints)
	{
		if (routePoints != null && routePoints.Length > 0)
		{
			_route = routePoints;
			_cuurentIndex = 0;
			Enable();
			SetNextWaypoint();
		}		
	}

	/// <summary>
	/// The index is incremented before use, so each call assigns the entry after the current one.
	/// For a three-entry route, calls from index 0 assign entries 1 and 2, and the third call fails
	/// the Length - 1 check and disables.
	/// </summary>
	private void SetNextWaypoint()
	{
		if (_route != null && _route.Length > 0 && _cuurentIndex < _route.Length - 1)
		{
			_humanPresenter.Waypoint.Set(_route[++_cuurentIndex]);
			if (_cuurentIndex >= _route.Length)
			{
				Disable();
			}
		}
		else
		{
			Disable();
		}
	}
}

namespace GameRolesBehaviourSystem
{
	// Поведение полицая
	public class PolicemanBehaviour : BaseBehaviour, IHumanBehaviour
	{
		/// <summary>
		/// None maps to no behaviour, so entering it only tears down the current one.
		/// </summary>
		public enum BehaviourStates
		{
			None,
			Idle,
			PrepareMeeting,
			Meeting,
			Fighting,
			Chase,
			Die
		}

		public IHuman Controller { get; private set; }
		// Анимированный контроллер юнита
		public HumanPresenter Presenter
		{
			// Fetches the presenter from Controller on first read and caches it in _presenter, the
			// field SwitchBehaviour checks before stopping movement.
			get
			{
				if (_presenter == null)
				{
					_presenter = Controller.GetPresenter();
				}
				return _presenter;
			}
		}
		
		// Текущее игровое поведение юнита
		private IHumanBehaviour _currentBehaviour;
		// Анимированный контроллер юнита
		private HumanPresenter _presenter;
		// Сменить игровое поведение
		public event Action<PolicemanBehaviour> StateChanged;
		
		/// <summary>
		/// Stays null until Activate, so setting any state other than None before then throws a
		/// NullReferenceException on the lookup.
		/// </summary>
		private Dictionary<BehaviourStates, IHumanBehaviour> _behaviours;
		/// <summary>
		/// Defaults to None, so Deactivate before Activate returns early in the setter and changes
		/// nothing.
		/// </summary>
		private BehaviourStates _behaviourState;

		/// <summary>
		/// One context shared by every state's tree, so values written by Chase or
		/// SetTargetPosition are seen by whichever tree runs.
		/// </summary>
		private Core.Data.DynamicContext _behaviourContext;

		public void Inject(IHuman human)
		{
			Controller = human;
		}

		public BehaviourStates BehaviourState
		{
			get => _behaviourState;
			private set
			{
				// Re-entering the current state is ignored: the running tree is not restarted and
				// StateChanged is not raised.
				if (_behaviourState == value)
				{
					return;
				}

				_behaviourState = value;

				var behaviour = _behaviours[_behaviourState];
				SwitchBehaviour(behaviour);
				StateChanged?.Invoke(this);
			}
		}

		/// <summary>
		/// Callback for the running state. SwitchBehaviour clears it when leaving a behaviour, so
		/// it must be stored after the state change.
		/// </summary>
		System.Action _stateFinishedCallback;

		public void Init(PolicemanBehaviourState state) { }

		public void DeInit() { }

		public HumanBehaviourState GetState()
		{
			var state = new PolicemanBehaviourState();
			return state;
		}

		private void EnsureBehaviours()
		{
			if (_behaviours != null)
			{
				return;
			}

			_behaviours = new Dictionary<BehaviourStates, IHumanBehaviour>();
			HumanPresenter presenter = Controller.GetPresenter();
			// Marks the policeman's type as ReconEnemy, once, when the behaviours are first built.
			presenter.Controller.Type.Recognition = HumanCharacteristic.Recognition.ReconEnemy;
			_behaviourContext = new Core.Data.DynamicContext();
			_behaviourContext.Set("HumanPresenter", presenter);
			_behaviourContext.Set("HumanRouteComponent", new ReconRouteController(presenter));
			_behaviourContext.Set("HumanMovementComponent", presenter.HumanMovementComponent);
			_behaviourContext.Set("HumanAnimationComponent", presenter.AnimationComponent);

			// None is stored with a null value so the setter's lookup succeeds and SwitchBehaviour
			// ends with no active behaviour.
			_behaviours.Add(BehaviourStates.None, null);
			_behaviours.Add(BehaviourStates.Idle, new IdleBehavior(presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.PrepareMeeting, new PrepareMeetingBehavior(presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Meeting, new MeetingBehavior(presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Fighting, new FightBehavior(presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Chase, new ChaseBehavior(presenter, _behaviourContext));
			_behaviours.Add(BehaviourStates.Die, new DieBehavior(presenter, _behaviourContext));
			return;
		}

		public void Activate()
		{
			EnsureBehaviours();
			// If the state is already Idle, the idle tree is not restarted.
			Idle();
		}

		public void Deactivate()
		{
			BehaviourState = BehaviourStates.None;
		}


		public void PrepareMeeting(Vector3 pos, System.Action callback = null)
		{
			SetTargetPosition(pos);
			// When already preparing, only the target and callback are refreshed, without
			// restarting the tree.
			if (BehaviourState == BehaviourStates.PrepareMeeting)
			{
				_stateFinishedCallback = callback;
				return;
			}
			BehaviourState = BehaviourStates.PrepareMeeting;
			// Set after the switch because SwitchBehaviour clears the callback when it leaves the
			// previous behaviour.
			_stateFinishedCallback = callback;
		}

		public void Meeting()
		{
			BehaviourState = BehaviourStates.Meeting;
		}

		public void Idle()
		{
			BehaviourState = BehaviourStates.Idle;
		}

		public void Die()
		{
			BehaviourState = BehaviourStates.Die;			
		}

		public void Fight()
		{
			BehaviourState = BehaviourStates.Fighting;
		}

		public void Chase(HumanPresenter target, bool success, float duration)
		{
			// The chase parameters go into the shared context before the switch, so the chase tree
			// has them when it activates. If already chasing, they are updated but the tree is not
			// restarted.
			_behaviourContext.Set("TargetPresenter", target);
			_behaviourContext.Set("PolicemanChaseSuccessfull", success);
			_behaviourContext.Set("PolicemanChaseDuration", duration);			
			BehaviourState = BehaviourStates.Chase;
		}

		private void OnBehaviourFinished()
		{
			// The callback is copied first because Idle switches behaviour, which clears the
			// field. Example: PrepareMeeting(pos, cb) finishes, Idle clears
			// _stateFinishedCallback, and the saved cb still runs afterwards.
			var callback = _stateFinishedCallback;
			Idle();
			callback?.Invoke();
		}

		private void SwitchBehaviour(IHumanBehaviour behaviour)
		{
			if (_currentBehaviour != null)
			{
				// Unsubscribing the old behaviour first keeps any later event from it from
				// reaching OnBehaviourFinished.
				_currentBehaviour.OnFailed -= OnBehaviourFinished;
				_currentBehaviour.OnFinished -= OnBehaviourFinished;
				_currentBehaviour.Deactivate();
				_currentBehaviour = null;

				// Unity's bool conversion is false for a null or destroyed object, so movement
				// stops only while the cached presenter and its movement component exist.
				if (_presenter && _presenter.HumanMovementComponent)
				{
					_presenter.HumanMovementComponent.StopMove();
				}

				_stateFinishedCallback = null;
			}

			_currentBehaviour = behaviour;

			if (_currentBehaviour != null)
			{
				_currentBehaviour.OnFailed += OnBehaviourFinished;
				_currentBehaviour.OnFinished += OnBehaviourFinished;
				_currentBehaviour.Activate();
			}
		}

		// =================================================================
		// Поведения для полицаев

		// Ожидание
		private class IdleBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "pm_recon_idle_bt";

			/// <summary>
			/// Each nested behaviour differs only by tree key and receives the policeman's shared
			/// context object rather than a new one.
			/// </summary>
			public IdleBehavior(HumanPresenter humanPresenter, Core.Data.DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		// Поведение полицая при встрече (это по сути дерево поведения)
		private class PrepareMeetingBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "pm_recon_pre_meeting_bt";

			public PrepareMeetingBehavior(HumanPresenter humanPresenter, Core.Data.DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		// Полицай во время встречи
		private class MeetingBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "pm_recon_meeting_bt";

			public MeetingBehavior(HumanPresenter humanPresenter, Core.Data.DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		// Поведение полицая при погоне
		private class ChaseBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "pm_recon_chase_bt";

			public ChaseBehavior(HumanPresenter humanPresenter, Core.Data.DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		// Поведение смерти полицая
		private class DieBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "pm_recon_die_bt";
		
			public DieBehavior(HumanPresenter humanPresenter, Core.Data.DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}

		// Поведение полицая при бое
		private class FightBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "pm_recon_fight_bt";
		
			public FightBehavior(HumanPresenter humanPresenter, Core.Data.DynamicContext context)
			{
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = context;
			}
		}
		
		// =================================================================
		private void SetHumanSpeed(float speed)
		{
			_behaviourContext.Set("HumanSpeed", speed);
		}

		private void SetTargetPosition(Vector3 pos)
		{
			// PrepareMeeting writes this even when the state does not change.
			_behaviourContext.Set("TargetPos", pos);

		}

		event Action IHumanBehaviour.OnFinished
		{
			// Explicit interface events forward to the OnFinished and OnFailed events of the base
			// class, so subscribers through IHumanBehaviour share those events.
			add => OnFinished += value;
			remove => OnFinished -= value;
		}

		event Action IHumanBehaviour.OnFailed
		{
			add => OnFailed += value;
			remove => OnFailed -= value;
		}
	}
}
