using System.Collections.Generic;
using System.Linq;
using PathfindingSystem;
using UnityEngine;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// Picks where humans walk in the city: street waypoints of the recon routes, the police standby
	/// points, the destroy points and the sell houses.
	/// </summary>
	public class HumanRouteBalancer
	{
		public class SellHouse
		{
			public BuildingPresenter TargetObject;
		}

		private static ReconPresenter Recon
		{
			get { return MonoSingleton<ViewController>.Instance.CityPresenter.Recon; }
		}

		/// <summary>
		/// One of the few street waypoints nearest to the human, the very nearest excluded.
		/// </summary>
		public WaypointController GetRouteForHuman(IHuman human)
		{
			var waypoint = Recon.FindClosestRandomWaypoint(human.Position.Value, 1, 4);
			return waypoint != null ? waypoint.WaypointController : null;
		}

		/// <summary>
		/// The outside point of the sell house nearest to the human; null when the building has none.
		/// </summary>
		public WaypointController GetRouteToSellHouseForHuman(IHuman human, string sellHouseId)
		{
			var building = MonoSingleton<ViewController>.Instance.CityPresenter.GetBuildingForID(sellHouseId);
			var points = building != null ? building.OutsidePoints : null;
			if (points == null)
			{
				return null;
			}

			var position = human.Position.Value;
			var nearest = points.OrderBy(p => (p.CenterPosition - position).sqrMagnitude).FirstOrDefault();
			return nearest != null ? nearest.WaypointController : null;
		}

		/// <summary>
		/// A near street waypoint that does not send the recon human back the way it came.
		/// </summary>
		public WaypointController GetRouteForReconer(IHuman human)
		{
			var presenter = human.GetPresenter();
			var waypoint = Recon.FindClosestRandomWaypointKeepingDirection(human.Position.Value, presenter.HumanMovementComponent);
			return waypoint != null ? waypoint.WaypointController : null;
		}

		public Waypoint GetNearestWaypoint(HumanPresenter human)
		{
			return GetNearestWaypointForPosition(human.Controller.Position.Value, false);
		}

		/// <summary>
		/// For policemen the nearest police waypoint with a free standby point; for the others the
		/// nearest street waypoint.
		/// </summary>
		public Waypoint GetNearestWaypointForPosition(Vector3 position, bool isPoliceman)
		{
			return isPoliceman ? Recon.FindClosestPoliceWaypoints(position) : Recon.FindClosestRandomWaypoint(position, 0, 1);
		}

		public DestroyPoint GetNearestWaypointForDestroy(Vector3 position)
		{
			return Game.Controller.City.SpawnDestroyController.DestroyPoints
				.OrderBy(p => (p.Position - position).sqrMagnitude)
				.FirstOrDefault();
		}

		public SellHouse[] GetAllSellHouse()
		{
			return GetSellHousePresenters().Select(p => new SellHouse { TargetObject = p }).ToArray();
		}

		/// <summary>
		/// The sell house nearest to the position, or null when the city has none.
		/// </summary>
		public BuildingPresenter GetSellHouse(Vector3 position)
		{
			return GetSellHousePresenters()
				.OrderBy(p => (p.transform.position - position).sqrMagnitude)
				.FirstOrDefault();
		}

		private static IEnumerable<BuildingPresenter> GetSellHousePresenters()
		{
			var cityPresenter = MonoSingleton<ViewController>.Instance.CityPresenter;
			var buildings = Game.Controller.City.Buildings;
			for (int i = 0; i < buildings.Count; i++)
			{
				if (buildings[i].Type.Type != GameConstants.BuildingConstants.BuildingType.Sell)
				{
					continue;
				}

				var presenter = cityPresenter.GetBuildingForID(buildings[i].Id);
				if (presenter != null)
				{
					yield return presenter;
				}
			}
		}
	}
}
