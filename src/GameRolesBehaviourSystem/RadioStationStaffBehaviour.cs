/*
 * Runs a radio station employee through one sub-behaviour at a time, and starts another whenever
 * the running one finishes or fails. The constructor first resolves the employee record. It then
 * builds the sub-behaviour set from the radio panels assigned to the employee's staff group and
 * starts one straight away. StartBehaviour, StopActiveBehaviour and BehaviourFinished share
 * _activeBehaviour and its two event subscriptions, so at most one sub-behaviour has
 * BehaviourFinished attached. If no panel matches the employee, the set stays null and nothing is
 * ever started.
 */
namespace GameRolesBehaviourSystem
{
	using System;
	using System.Linq;
	using Core.Data;

	public class RadioStationStaffBehaviour : BaseBehaviour, IHumanBehaviour
	{
		#region Fields

		/// <summary>
		/// Built once by FillStateBehaviours. It stays null when none of the building's radio
		/// panels belongs to the employee's group, and StartRandomBehaviour then returns without
		/// doing anything.
		/// </summary>
		private RadioStationStaffStateBehaviours _stateBehaviours;
		/// <summary>
		/// The running sub-behaviour. While it is set, its OnFinished and OnFailed are both
		/// subscribed to BehaviourFinished; it is null between runs and after Deactivate.
		/// </summary>
		private IHumanBehaviour _activeBehaviour;

		private HumanPresenter _humanPresenter;
		private IEmployee _employee;
		private RadioStationBehaviourPresenter _buildingBehaviourPresenter;

		#endregion


		public RadioStationStaffBehaviour(HumanPresenter presenter, RadioStationBehaviourPresenter buildingBehaviourPresenter)
		{
			_humanPresenter = presenter;
			_buildingBehaviourPresenter = buildingBehaviourPresenter;
			// Looked up from the human's controller. FillStateBehaviours uses this record's
			// position in the building staff list as the group index.
			_employee = Game.Controller.User.Employees.GetCityEmployee(_humanPresenter.Controller);

			// Must run before StartRandomBehaviour, because that method returns early while
			// _stateBehaviours is null.
			FillStateBehaviours();
			StartRandomBehaviour();
		}

		public HumanBehaviourState GetState()
		{
			return null;
		}

		#region IHumanBehaviour

		public void Activate()
		{
			// Stops any movement in progress. A sub-behaviour that is already running is kept, so
			// calling Activate twice does not restart it.
			_humanPresenter.HumanMovementComponent.StopMove();
			if (_activeBehaviour == null)
			{
				StartRandomBehaviour();
			}
		}

		public void Deactivate()
		{
			// Detaches the handlers before deactivating the child, so its later finish or fail
			// cannot start a new behaviour after this one has been turned off.
			if (_activeBehaviour != null)
			{
				_activeBehaviour.OnFailed -= BehaviourFinished;
				_activeBehaviour.OnFinished -= BehaviourFinished;
				_activeBehaviour.Deactivate();
				_activeBehaviour = null;
			}
		}

		/// <summary>
		/// Explicit interface events pass subscriptions on to this class's own OnFinished and
		/// OnFailed members, so callers that hold an IHumanBehaviour reach the same handlers.
		/// </summary>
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

		#region PrivateMethods
		private void StartRandomBehaviour(IHumanBehaviour oldBehaviour = null)
		{
			if (_stateBehaviours == null)
			{
				return;
			}

			// RandomBehaviour always returns SitByDeskBehaviour, so every start, including each
			// restart after a finish, picks the desk behaviour.
			var newBehaviour = _stateBehaviours.RandomBehaviour();

			StartBehaviour(newBehaviour);
		}

		private void StopActiveBehaviour()
		{
			if (_activeBehaviour != null)
			{
				_activeBehaviour.OnFailed -= BehaviourFinished;
				_activeBehaviour.OnFinished -= BehaviourFinished;
				_activeBehaviour.Deactivate();
				_activeBehaviour = null;
			}
		}

		private void StartBehaviour(IHumanBehaviour behaviour)
		{
			// The old child is stopped first: its handlers are detached and it is deactivated
			// before the new one is activated. Handlers are attached only after Activate returns.
			StopActiveBehaviour();

			_activeBehaviour = behaviour;
			_activeBehaviour.Activate();
			_activeBehaviour.OnFailed += BehaviourFinished;
			_activeBehaviour.OnFinished += BehaviourFinished;
		}

		/// <summary>
		/// Finishing and failing are handled the same way. Because RandomBehaviour returns the same
		/// instance, the sitting behaviour is deactivated and then activated again, which forms an
		/// endless loop.
		/// </summary>
		private void BehaviourFinished()
		{
			_activeBehaviour.OnFailed -= BehaviourFinished;
			_activeBehaviour.OnFinished -= BehaviourFinished;
			var oldBehaviour = _activeBehaviour;
			StopActiveBehaviour();
			StartRandomBehaviour(oldBehaviour);
		}

		#region Factory
		private void FillStateBehaviours()
		{
			//get employee's working places
			var selfGroupIndex = _buildingBehaviourPresenter.BaseController.Building.Staff.IndexOf(_employee);
			// The employee's index in Staff selects the working-place group. For example, the
			// third staff member maps to group 2, and only the panel controllers of that group are
			// kept.
			var selfBroadcaster = _buildingBehaviourPresenter.Controller.GetWorkingPlacesByGroup(selfGroupIndex).ToList();

			//find waypoints for places
			foreach (var broadcaster in _buildingBehaviourPresenter.RadioPanels)
			{
				var radioPanelController = broadcaster.Controller;
				// Each matching panel overwrites _stateBehaviours, so when several panels match,
				// the last match in RadioPanels decides the waypoints used.
				if (selfBroadcaster.Contains(radioPanelController))
				{
					var idleBehavior = new IdleBehavior(_humanPresenter, broadcaster.RadioPanelPlacesInfo.IdleStaffWaypoint);
					var sitByDeskBehaviour = new SitByDeskBehaviour(_humanPresenter, broadcaster.RadioPanelPlacesInfo.DeskStaffWaypoint, radioPanelController);
					var adjustPanelBehaviour = new AdjustPanelBehaviour(_humanPresenter, broadcaster.RadioPanelPlacesInfo.PanelStaffWaypoint, radioPanelController);

					_stateBehaviours = new RadioStationStaffStateBehaviours
					{
						IdleBehaviour = idleBehavior,
						SitByDeskBehaviour = sitByDeskBehaviour,
						AdjustPanelBehaviour = adjustPanelBehaviour
					};
				}
			}
		}
		#endregion

		#region States
		private class AdjustPanelBehaviour : BaseHumanBehaviour
		{
			private const string _btResourceKey = "adjust_radiostation_staff_bt";

			public AdjustPanelBehaviour(HumanPresenter humanPresenter, Waypoint panelWaypoint, IRadioPanelController radioPanelController)
			{
			}
		}

		private class IdleBehavior : BaseHumanBehaviour
		{
			private const string _btResourceKey = "idle_radiostation_staff_bt";

			public IdleBehavior(HumanPresenter humanPresenter, Waypoint idleWaypoint)
			{
				// _behaviourTree and _treeContext are inherited from BaseHumanBehaviour. The tree
				// comes from the pool under this class's key, and the context stores the
				// presenter, its movement and animation components and the idle waypoint under
				// fixed string names.
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = new DynamicContext();
				_treeContext.Set("HumanPresenter", humanPresenter);
				_treeContext.Set("HumanMovementComponent", humanPresenter.HumanMovementComponent);
				_treeContext.Set("HumanAnimationComponent", humanPresenter.AnimationComponent);
				_treeContext.Set("IdleWaypoint", idleWaypoint);
			}
		}

		private class SitByDeskBehaviour : BaseHumanBehaviour
		{
			private const string _btResourceKey = "sit_radiostation_staff_bt";

			public SitByDeskBehaviour(HumanPresenter humanPresenter, Waypoint deskWaypoint, IRadioPanelController radioPanelController)
			{
				// Fills the tree and context the same way as IdleBehavior, except that the
				// waypoint is stored under "DeskWaypoint".
				_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
				_treeContext = new DynamicContext();
				_treeContext.Set("HumanPresenter", humanPresenter);
				_treeContext.Set("HumanMovementComponent", humanPresenter.HumanMovementComponent);
				_treeContext.Set("HumanAnimationComponent", humanPresenter.AnimationComponent);
				_treeContext.Set("DeskWaypoint", deskWaypoint);
			}
		}

		/// <summary>
		/// One instance per matching panel, holding the idle, desk and panel behaviours built for
		/// that panel's waypoints.
		/// </summary>
		private class RadioStationStaffStateBehaviours
		{
			public IHumanBehaviour IdleBehaviour;
			public IHumanBehaviour SitByDeskBehaviour;
			public IHumanBehaviour AdjustPanelBehaviour;

			public int Count
			{
				// Materialises Enumerate, which yields only SitByDeskBehaviour, so Count is 1.
				get { return this.Enumerate().ToList().Count; }
			}

			public IHumanBehaviour RandomBehaviour()
			{
				return SitByDeskBehaviour;
			}

			public System.Collections.Generic.IEnumerable<IHumanBehaviour> Enumerate()
			{
				yield return SitByDeskBehaviour;
			}
		}
		#endregion
		#endregion
	}
}
