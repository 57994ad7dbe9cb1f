/*
 * Route into a sell house, which stays closed except when the house can serve. While playing, Init
 * finds the sell house at the target crossroad's waypoint, marks that crossroad as a building
 * crossroad and starts the use timer. GetPriorityRoute gives float.MaxValue only when that timer
 * has stopped, the house is bought and active, the least-queued cashbox is not full, and the house
 * has weed, is linked to a conveyor or is the default sell house. A closed result also raises
 * suspicion, at most once per cooldown.
 */
using System;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;
using DependecyInjection;
using Object = UnityEngine.Object;

[Serializable]
public class FunnelConnection : RoadConnection
{
	private GameTimer _timer = new GameTimer();
	private GameTimer _suspicionTimer = new GameTimer();
	private TimeSpan _duration;
	private TimeSpan _suspicion;

	private int _suspicionCooldown;

	private BuildingPresenter _sellHousePresenter;
	private SellHouseBehaviourPresenter _sellBehaviuorPresenter;

	private ICityDeliveryController _delivery;

	public FunnelConnection(int weight, CrossRoad crossRoad)
	{
		Type = TypeConnection.Funnel;
		_weight = weight;
		_toCrossRoad = crossRoad;
	}

	[JsonIgnore]
	public override int Weight { get { return 0; } }

	public override void Init()
	{
		if (UnityEngine.Application.isPlaying)
		{
			_sellHousePresenter = Game.Controller.RouteBalancer.GetSellHouse(_toCrossRoad.GetWaypoint().CenterPosition);
			_suspicionCooldown = Game.Controller.City.CrossRoadSystem.SuspicionCooldown;
			_delivery = DependencyResolver<ICityDeliveryController>.Resolve();

			_toCrossRoad.IsBuildingCrossRoad = true;
			UseRoad();
		}
	}

	public override RoadConnectionState GetPriorityRoute(int totalWeight, int totalAgents)
	{
		if (_sellHousePresenter != null && _sellBehaviuorPresenter == null)
		{
			// Resolved lazily, on the first routing call after the sell house presenter is found.
			_sellBehaviuorPresenter = _sellHousePresenter.Behaviour as SellHouseBehaviourPresenter;
		}

		RoadConnectionState _state = new RoadConnectionState() { Connection = this };
		_state.Priority = float.MinValue;

		if (_sellBehaviuorPresenter != null && _sellHousePresenter.Controller.IsBought.Value &&
		    _sellHousePresenter.GameZone.enabled)
		{
			// A running timer means the road was used recently, so the priority stays
			// float.MinValue.
			if (!_timer.isRunning)
			{
				var cashbox = _sellBehaviuorPresenter.GetCashboxWithMinQueue();

				var behaviour = _sellHousePresenter.Controller.Behaviour as ISellHouseBehaviour;
				bool hasWeed = behaviour.HasWeed(string.Empty);
				bool isLink = _delivery.ConveyorToSellhouse.IsLinked(behaviour);
				if ((!hasWeed && !isLink && Game.Controller.City.DefaultSellhouse != behaviour) ||
				    cashbox.QueueComponent.Controller.IsFull)
				{
					_state.Priority = float.MinValue;
				}
				else
				{
					_state.Priority = float.MaxValue;
				}
			}

			// True only while the priority is still float.MinValue. The suspicion timer limits the
			// flag to one per _suspicionCooldown seconds.
			if (_state.Priority < 0 && !_suspicionTimer.isRunning)
			{
				_suspicionTimer.Stop();
				_state.Suspicion = true;
				_duration = new TimeSpan(0, 0, _suspicionCooldown);
				_suspicionTimer.Start(_duration);
			}
		}

		return _state;
	}

	public override void UseRoad()
	{
		_timer.Stop();
		// Closes the funnel for _weight seconds after each use; with a weight of 30, it reopens 30
		// seconds later.
		_duration = new TimeSpan(0, 0, _weight);
		_timer.Start(_duration);
	}
}
