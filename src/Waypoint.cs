/*
 * Scene point whose position logic is built only after the game reports it is initialized. Awake
 * binds to Game.Initialized, and the first true value runs Init and then unbinds. Init picks an
 * exact-position or a radius-based controller from ExactPosition and uses the city pathfinding
 * system unless another one is passed. It then links a StandbyPoint on the same object to the
 * controller's orientation event and raises OnStandbyPointInitred. Position, data export and
 * containment checks all go through the controller, so they need Init to have run first.
 */
using UnityEngine;
using System;
using PathfindingSystem;

public class Waypoint : MonoBehaviour
{
  public event Action<StandbyPoint, Waypoint> OnStandbyPointInitred;

  private WaypointController _waypointController;
  private StandbyPoint _standbyPoint;

  // ForEditor

  public float Radius = 4.0f;
  public bool DrawGizmos = true;
  public bool DrawRadius = true;
  public bool ExactPosition = true;

  private int _pointID;
  private int _nodeIDOffset;
  private int _nodeID;

  [Obsolete]
  public int ID
  {
    // Example: node 2, offset 1000 and point 5 give 2005. The values come from UpdateID and are
    // all zero until it is called.
    get { return (_nodeID * _nodeIDOffset) + _pointID; }
  }

  public StandbyPoint StandbyPoint
  {
    get { return _standbyPoint; }
  }

  public WaypointController WaypointController
  {
    get { return _waypointController; }
  }

  public Vector3 CenterPosition
  {
    get { return WaypointController.CenterPosition; }
    set { WaypointController.CenterPosition = value; }
  }

  public void Init(CityPathfindingSystem pathfindingSystem = null)
  {
    // Without an argument, the city pathfinding system on the game controller is used.
    if (pathfindingSystem == null)
    {
      pathfindingSystem = Game.Controller.City.CityPathfindingSystem;
    }

    // ExactPosition and Radius are read only here, so later edits need another Init call to take
    // effect.
    if (ExactPosition)
    {
      _waypointController = new ExactPositionWaypointController(pathfindingSystem, transform.position);
    }
    else
    {
      _waypointController = new RadiusWaypointController(pathfindingSystem, transform.position,Radius);
    }

    _standbyPoint = GetComponent<StandbyPoint>();

    if (_standbyPoint != null)
    {
      _waypointController.SetHumanOrientationEvent += _standbyPoint.SetHumanOrientation;
    }

    // Raised even when the object has no StandbyPoint, in which case listeners receive null.
    if (OnStandbyPointInitred != null)
    {
      OnStandbyPointInitred(_standbyPoint, this);
    }
  }

  void OnDestroy()
  {
    if (_standbyPoint != null)
    {
      _waypointController.SetHumanOrientationEvent -= _standbyPoint.SetHumanOrientation;
    }

    Game.Initialized.Detach(OnInitialized);
  }

  void Awake()
  {
    Game.Initialized.Bind(OnInitialized);
  }

  void OnInitialized(bool value)
  {
    if (value)
    {
      Init();

      // Unbinding after the first true value keeps Init from running again on later notifications.
      Game.Initialized.Detach(OnInitialized);
    }
  }

  /// <summary>
  /// The transform and Radius are set before Init so that the new controller is built from them.
  /// Outside play mode only those two values change.
  /// </summary>
  public void Init(WaypointData data)
  {
    this.transform.position = data.Position;
    this.Radius = data.Radius;

    if (Application.isPlaying)
    {
      Init();
    }
  }

  /// <summary>
  /// Reads from the controller rather than the transform, so the result reflects the controller's
  /// state.
  /// </summary>
  public WaypointData GetData()
  {
    return new WaypointData()
    {
      Position = _waypointController.CenterPosition,
      Radius = _waypointController.Radius
    };
  }

  public Vector3 GetPosition()
  {
    return _waypointController.GetPosition();
  }

  public void UpdateID(int nodeID, int pointID, int nodeIDOffset)
  {
    _nodeID = nodeID;
    _pointID = pointID;
    _nodeIDOffset = nodeIDOffset;
  }

  public bool IsGameObjectOnWaypoint(Transform target)
  {
    return WaypointController.ContainsPosition(target.position);
  }
}
