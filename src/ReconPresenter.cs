/*
 * Picks waypoints for recon crews, police, gangs and buildings using nearest-neighbour searches.
 * Init builds two-dimensional k-d trees keyed by each waypoint's x and z, and caches waypoint
 * StandbyPoints by transform, so it must run before any finder. The GetRoute methods wrap the
 * human's current position in an ExactPositionWaypointController. They return it paired with the
 * chosen waypoint's controller as a two-step route. Buildings not yet bought are watched, and
 * their outside point joins the owned-building tree when IsBought changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PathfindingSystem;
using GameRolesBehaviourSystem;
using KdTree;
using KdTree.Math;

public class ReconPresenter : MonoBehaviour
{
    [SerializeField]
    private ReconFightVisualizer _fightVisualizerPrefab;

    [SerializeField]
    private List<ReconRoute> _reconRoutes;
    [SerializeField]
    private ReconRoute _policeWaypoints;
    [SerializeField]
    private ReconRoute _policeSpownWaypoints;

    /// <summary>
    /// Each tree works in world x and z only, so height plays no part in distance. InitTrees fills
    /// them.
    /// </summary>
    private readonly KdTree<float, Waypoint> _routesTree = new KdTree<float, Waypoint>(2, new FloatMath());
    private readonly KdTree<float, Waypoint> _policeTree = new KdTree<float, Waypoint>(2, new FloatMath());
    private readonly KdTree<float, Waypoint> _policeSpownTree = new KdTree<float, Waypoint>(2, new FloatMath());

    /// <summary>
    /// Holds inside points of every building. The second tree holds outside points of bought
    /// buildings only and also grows later through B_IsBought_SChanged.
    /// </summary>
    private readonly KdTree<float, Waypoint> _allBuildingsInPointsTree = new KdTree<float, Waypoint>(2, new FloatMath());
    private readonly KdTree<float, Waypoint> _boughtBuildingsOutPointsTree = new KdTree<float, Waypoint>(2, new FloatMath());

    /// <summary>
    /// Keyed by waypoint transform and filled by CacheStandbyPoint, which keeps the first entry per
    /// transform. It is never cleared.
    /// </summary>
    private Dictionary<Transform, StandbyPoint> _standbyPoints = new Dictionary<Transform, StandbyPoint>();

    public ReconFightVisualizer FightVisualizerPrefab { get { return _fightVisualizerPrefab; } }

    #region properties for easy refactoring
    IEnumerable<ReconRoute> ReconRoutes { get { return _reconRoutes; } }
    IEnumerable<Waypoint> PoliceWaypoints { get { return _policeWaypoints.Waypoints; } }
    IEnumerable<Waypoint> PoliceSpownWaypoints { get { return _policeSpownWaypoints.Waypoints; } }
    IEnumerable<Waypoint> GangWaypoints { get { return _policeWaypoints.Waypoints; } }
    IEnumerable<Waypoint> GangSpownWaypoints { get { return _policeSpownWaypoints.Waypoints; } }
    #endregion

    /// <summary>
    /// Calling this again clears and refills the trees but keeps the standby cache.
    /// </summary>
    public void Init()
    {
        InitTrees();
    }

    #region Routes
    /// <summary>
    /// Picks one of the 2nd to 4th nearest route waypoints at random, then returns the ReconRoute
    /// found on it or on a parent.
    /// </summary>
    public ReconRoute FindClosestRoute(Vector3 target)
    {
        ReconRoute cloestRoute = null;
        Waypoint closestWaypoints = FindClosestRandomWaypoint(target, 1, 4);
        cloestRoute = GetRoute(closestWaypoints.transform);
        return cloestRoute;
    }

    /// <summary>
    /// Random.Range with ints excludes its upper bound, so rand falls in start..count-1 and the Min
    /// acts as a clamp. For example, start 1 and count 4 give 1, 2 or 3, which skips the nearest
    /// waypoint at index 0. The tree must return more than rand neighbours for the index to exist.
    /// </summary>
    public Waypoint FindClosestRandomWaypoint(Vector3 target, int start, int count)
    {
        Waypoint waypoint = null;
        int rand = UnityEngine.Random.Range(start, count);
        rand = Mathf.Min(count - 1, rand);
        var waypoints = _routesTree.GetNearestNeighbours(new[] { target.x, target.z }, count);
        waypoint = (waypoints.GetValue(rand) as KdTreeNode<float, Waypoint>).Value;
        return waypoint;
    }

    /// <summary>
    /// Starts at the second nearest of up to 10 route waypoints and walks outward while the
    /// movement component reports the point as a return trip.
    /// </summary>
    public Waypoint FindClosestRandomWaypointKeepingDirection(Vector3 target, HumanMovementComponent movementComponent)
    {
        Waypoint waypoint = null;
        int start = 1;
        var waypoints = _routesTree.GetNearestNeighbours(new[] { target.x, target.z }, 10);
        // The Length - 1 bound stops the walk on the last neighbour. With 10 results, index 9 is
        // returned when every earlier one is a return trip.
        for (;start < waypoints.Length - 1 && movementComponent.IsReturnTrip(waypoints[start].Value.CenterPosition); start++)
        {}
        waypoint = waypoints[start].Value;
        return waypoint;
    }

    /// <summary>
    /// Widens the search by doubling the neighbour count until it covers the whole police tree. It
    /// returns the nearest waypoint whose StandbyPoint exists, holds no human and is not reserved,
    /// or null when none qualifies. Each pass rechecks the nearer points already seen.
    /// </summary>
    public Waypoint FindClosestPoliceWaypoints(Vector3 target)
    {
        Waypoint closesWaypoins = null;
        int count = 2;

        for (int i = 0; i < _policeTree.Count; i++)
        {
            var wayponints = _policeTree.GetNearestNeighbours(new[] { target.x, target.z }, count);
            for (int j = 0; j < wayponints.Length;j++)
            {
                closesWaypoins = wayponints[j].Value;

                StandbyPoint sp = wayponints[j].Value.StandbyPoint;
                if (sp != null && !sp.HasHuman() && !sp.IsReserved())
                {
                    return closesWaypoins;
                }
            }

            // For example, with 5 police points the passes ask for 2, 4 and 8 neighbours, and
            // after the third pass 8 >= 5 ends the search.
            if (count >= _policeTree.Count)
            {
                break;
            }

            count *= 2;
        }

        return null;
    }

    /// <summary>
    /// Scans the 4 nearest route waypoints from near to far and takes the first whose direction
    /// from the target has a dot product of at most 0.3 with the given direction. Both vectors are
    /// normalized, so points within about 72.5 degrees ahead of the target are skipped.
    /// </summary>
    public Waypoint FindClosestChaseWaypoint(Vector3 target, Vector3 direction)
    {
        const float threshold = 0.3f;
        Waypoint result = null;
        var items = _routesTree.GetNearestNeighbours(new[] { target.x, target.z }, 4);

        bool found = false;
        for (var i = 0; i < items.Length; i++)
        {
            result = items[i].Value;
            Vector3 dir = result.CenterPosition;
            float dot = Vector3.Dot((dir - target).normalized, direction.normalized);
             
            if (dot <= threshold)
            {
                found = true;
                break;
            }
        }

        // When nothing qualifies, result still holds the farthest of the points examined and is
        // returned after the warning. It is null only when the tree returned nothing.
        if (!found)
        {
            Debug.LogWarningFormat("Failed to find closest waypoint for recon behind the target. Target = {0}, Direction = {1}", target.ToString(), direction.ToString());
        }

        return result;
    }

    /// <summary>
    /// Gang lookups share the police tree and its standby-point rules.
    /// </summary>
    public Waypoint FindClosestGangWaypoints(Vector3 target)
    {
        return FindClosestPoliceWaypoints(target);
    }

    /// <summary>
    /// Returns the single nearest spawn point. First throws if the spawn tree is empty.
    /// </summary>
    public Waypoint FindClosestPoliceSpawnpoint(Vector3 target)
    {
        Waypoint closesWaypoins = null;
        var waypoints = _policeSpownTree.GetNearestNeighbours(new[] { target.x, target.z }, 1);
        closesWaypoins = waypoints.First().Value;
        return closesWaypoins;
    }

    public Waypoint FindClosestGangSpownWaypoint(Vector3 target)
    {
        return FindClosestPoliceSpawnpoint(target);
    }

    /// <summary>
    /// Returns the nearest inside point across all buildings, whether bought or not.
    /// </summary>
    public Waypoint FindClosestBuildingWaypoint(Vector3 target)
    {
        Waypoint closesWaypoins = null;
        var waypoints = _allBuildingsInPointsTree.GetNearestNeighbours(new[] { target.x, target.z }, 1);
        closesWaypoins = waypoints.First().Value;
        return closesWaypoins;
    }

    /// <summary>
    /// Only bought buildings with outside points are searchable here, and First throws while none
    /// exist.
    /// </summary>
    public Waypoint FindClosestOwnedBuildingWaypoint(Vector3 target)
    {
        Waypoint closesWaypoins = null;
        var waypoints = _boughtBuildingsOutPointsTree.GetNearestNeighbours(new[] { target.x, target.z }, 1);
        closesWaypoins = waypoints.First().Value;
        return closesWaypoins;
    }

    /// <summary>
    /// The returned array holds the human's exact position first, then the nearest building inside
    /// point.
    /// </summary>
    public WaypointController[] GetRouteToBuilding(CrewReconBehaviour bHuman, string houseId="")
    {
        WaypointController[] poses = null;
        WaypointController exactPose = new ExactPositionWaypointController(Game.Controller.City.CityPathfindingSystem, bHuman.Controller.Position.Value);
        Waypoint closestWaypoints = FindClosestBuildingWaypoint(exactPose.CenterPosition);

        poses = CreateWorldRoute(exactPose, closestWaypoints.WaypointController);

        return poses;
    }

    public WaypointController[] GetRouteToOwnedBuilding(CrewReconBehaviour bHuman, string houseId = "")
    {
        WaypointController[] poses = null;
        WaypointController exactPose = new ExactPositionWaypointController(Game.Controller.City.CityPathfindingSystem, bHuman.Controller.Position.Value);
        Waypoint closestWaypoints = FindClosestOwnedBuildingWaypoint(exactPose.CenterPosition);

        poses = CreateWorldRoute(exactPose, closestWaypoints.WaypointController);

        return poses;
    }

    /// <summary>
    /// start and count pass through to FindClosestRandomWaypoint, so the defaults pick one of the
    /// 2nd to 4th nearest route waypoints.
    /// </summary>
    public WaypointController[] GetRoute(CrewReconBehaviour bHuman, int start = 1, int count = 4)
    {
        WaypointController[] poses = null;
        WaypointController exactPose = new ExactPositionWaypointController(Game.Controller.City.CityPathfindingSystem, bHuman.Controller.Position.Value);
        Waypoint closestWaypoints = FindClosestRandomWaypoint(exactPose.CenterPosition, start, count);

        poses = CreateWorldRoute(exactPose, closestWaypoints.WaypointController);

        return poses;
    }

    public WaypointController[] GetRouteKeepingDirection(CrewReconBehaviour bHuman, HumanMovementComponent movementComponent)
    {
        WaypointController[] poses = null;
        WaypointController exactPose = new ExactPositionWaypointController(Game.Controller.City.CityPathfindingSystem, bHuman.Controller.Position.Value);
        Waypoint closestWaypoints = FindClosestRandomWaypointKeepingDirection(exactPose.CenterPosition, movementComponent);

        poses = CreateWorldRoute(exactPose, closestWaypoints.WaypointController);

        return poses;
    }

    /// <summary>
    /// Searches the transform itself and then its ancestors.
    /// </summary>
    public static ReconRoute GetRoute(Transform point)
    {
        return point.GetComponentInParent<ReconRoute>();
    }

    public StandbyPoint GetStandbyPointByTransform(Transform waypointTransform)
    {
        if (waypointTransform == null && waypointTransform == null)
        {
            throw new ArgumentNullException("waypointTransform");
        }
        // Returns null for transforms never cached, such as building inside points, which
        // InitTrees does not pass to CacheStandbyPoint.
        return _standbyPoints.ContainsKey(waypointTransform) ? _standbyPoints[waypointTransform] : null;
    }
    #endregion
    #region helper functions
    void InitTrees()
    {
        _routesTree.Clear();
        foreach (ReconRoute reconRoute in ReconRoutes)
        {
            foreach (Waypoint waypoint in reconRoute.Waypoints)
            {
                // Init runs before CenterPosition is read for the tree key, and each loop below
                // keeps the same order.
                waypoint.Init();
                _routesTree.Add(new[] { waypoint.CenterPosition.x, waypoint.CenterPosition.z }, waypoint);
                CacheStandbyPoint(waypoint);
            }
        }

        _policeTree.Clear();
        foreach (Waypoint waypoint in PoliceWaypoints)
        {
            waypoint.Init();
            _policeTree.Add(new[] { waypoint.CenterPosition.x, waypoint.CenterPosition.z }, waypoint);
            CacheStandbyPoint(waypoint);
        }

        _policeSpownTree.Clear();
        foreach (Waypoint waypoint in PoliceSpownWaypoints)
        {
            waypoint.Init();
            _policeSpownTree.Add(new[] { waypoint.CenterPosition.x, waypoint.CenterPosition.z }, waypoint);
            CacheStandbyPoint(waypoint);
        }

        var cityPresenter = MonoSingleton<ViewController>.Instance.CityPresenter;
        var buildings = Game.Controller.City.Buildings;

        _allBuildingsInPointsTree.Clear();
        _boughtBuildingsOutPointsTree.Clear();
        // Every building contributes its first inside point, and bought ones with outside points
        // also add their first outside point. Any other building, including a bought one without
        // outside points, is subscribed to IsBought changes instead.
        foreach (IBuildingController building in buildings)
        {
            BuildingPresenter buildingPresenter = cityPresenter.GetBuildingForID(building.Id);
            // First requires each building to have at least one inside point.
            Waypoint waypoint = buildingPresenter.InsidePoints.First();
            waypoint.Init();
            Vector3 pos = waypoint.CenterPosition;
            
            _allBuildingsInPointsTree.Add(new[] { pos.x, pos.z }, waypoint);

            if (building.IsBought.Value && buildingPresenter.OutsidePoints != null)
            {
                Waypoint wp = buildingPresenter.OutsidePoints.First();
                wp.Init();
                Vector3 posWp = wp.CenterPosition;

                _boughtBuildingsOutPointsTree.Add(new[] { posWp.x, posWp.z }, wp);
                CacheStandbyPoint(wp);
            }
            else
            {
                building.IsBought.SChanged += B_IsBought_SChanged;
            }
        }
    }

    /// <summary>
    /// Keeps the first StandbyPoint seen per transform. A waypoint without one is logged and left
    /// uncached, so GetStandbyPointByTransform returns null for it.
    /// </summary>
    private void CacheStandbyPoint(Waypoint wp)
    {
        if (!_standbyPoints.ContainsKey(wp.transform))
        {
            StandbyPoint sp = wp.GetComponent<StandbyPoint>();
            if (sp != null)
            {
                _standbyPoints[wp.transform] = sp;
            }
            else
            {
                Debug.LogError("Could not found standbyPoint in Transform: " + wp.CenterPosition);
            }
        }
    }

    /// <summary>
    /// Returns the params array unchanged, so callers pass the start and end controllers in route
    /// order.
    /// </summary>
    private static WaypointController[] CreateWorldRoute(params WaypointController[] poses)
    {
        return poses;
    }

    /// <summary>
    /// Unsubscribes first so the handler runs at most once per building, then adds the building's
    /// first outside point, if any, to the owned-building tree and the standby cache.
    /// </summary>
    private void B_IsBought_SChanged(IBuildingController sender)
    {
        // Change of my own IsBought property, remove listener
        sender.IsBought.SChanged -= B_IsBought_SChanged;
        var cityPresenter = MonoSingleton<ViewController>.Instance.CityPresenter;
        BuildingPresenter buildingPresenter = cityPresenter.GetBuildingForID(sender.Id);
        if (buildingPresenter.OutsidePoints != null)
        {
            Waypoint wp = buildingPresenter.OutsidePoints.First();
            wp.Init();
            Vector3 posWp = wp.CenterPosition;

            _boughtBuildingsOutPointsTree.Add(new[] { posWp.x, posWp.z }, wp);
            CacheStandbyPoint(wp);
        }
    }
    #endregion //helper functions
}
