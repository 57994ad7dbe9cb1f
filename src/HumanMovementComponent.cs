/*
 * Walks the human to the waypoint set on its presenter. A waypoint change stops any search or walk
 * and stores the target, then starts a path search in a PathExecutor coroutine. When the search
 * calls back, a second coroutine moves the controller's position each frame at Speed along the
 * path's waypoints. Each step updates Direction and, near the screen, the human's facing. At the
 * end the target and the presenter's waypoint are cleared and "WaypointEndedNotification" is
 * posted; Register and UnRegister tie the waypoint subscription to the component being enabled.
 */
using System.Collections;
using NotificationScripts;
using PathfindingSystem;
using PathfindingSystem.Hierarchical;
using UnityEngine;
using Time = UnityEngine.Time;

public class HumanMovementComponent : BehaviourPresenter<HumanPresenter>
{
    public float Speed = 1.33f;//(m/s)
    /// <summary>
    /// Keeps the target of the last walk after it is stopped or finished, since the current target
    /// is cleared then.
    /// </summary>
    public Property<WaypointController> LastTargetWaypoint = new Property<WaypointController>();

    [SerializeField]
    private bool _highPriority;

    private HumanPresenter _human;
    private PathExecutor _pathExecutor;
    private Coroutine _findPathCoroutine;
    private Coroutine _executePathCoroutine;
    private readonly BoolProperty _isMoving = new BoolProperty();
    private readonly Property<WaypointController> _targetWaypoint = new Property<WaypointController>();

    public bool IsInPathSearching
    {
        get; 
        set;
    }

    /// <summary>
    /// True from the start of the path search until the walk ends.
    /// </summary>
    public bool IsInProgress
    {
        get { return _isMoving || IsInPathSearching; }
    }

    public override int LinkPriority
    {
        get { return 1; }
    }

    public IReadOnlyProperty<bool> IsMoving
    {
        get { return _isMoving; }
    }

    public IReadOnlyProperty<WaypointController> TargetWaypoint
    {
        get { return _targetWaypoint; }
    }

    public Vector3 Direction
    {
        get;
        private set;
    }

    public bool HighPriority
    {
        get { return _highPriority; }
        set { _highPriority = value; }
    }

    public override void Init(HumanPresenter human)
    {
        _human = human;
        _pathExecutor = new PathExecutor(Game.Controller.City.CityPathfindingSystem, 600, 2);
    }

    private void OnEnable()
    {
        Register();
    }

    private void OnDisable()
    {
        UnRegister();
    }

    protected void OnDestroy()
    {
        UnRegister();
        if (_human != null && _human.Controller != null)
        {
            _human.Controller.Enabled.Detach(Register);
        }
    }

    /// <summary>
    /// Unlike OnPathEnded, this neither clears the presenter's waypoint nor posts the end
    /// notification.
    /// </summary>
    public void StopMove()
    {
        if (_findPathCoroutine != null)
        {
            StopCoroutine(_findPathCoroutine);
        }
        if (_executePathCoroutine != null)
        {
            StopCoroutine(_executePathCoroutine);
        }

        _isMoving.Set(false);
        IsInPathSearching = false;
        if (_targetWaypoint.Value != null)
        {
            LastTargetWaypoint.Set(_targetWaypoint.Value);
        }
        _targetWaypoint.Set(null);

        _pathExecutor.Clear();
    }

    public bool InRadiusWaypoint
    {
        get
        {
            // False while there is no target.
            return _targetWaypoint.Value != null ? _targetWaypoint.Value.ContainsPosition(_human.Controller.Position.Value) : false;
        }
    }

    public float GetWalkTimeToPoint(Vector3 endPosition)
    {
        float walkTime;
        // Example: a straight distance of 4 m is doubled to 8 m, and 8 / 1.33 gives about 6.0 s at
        // the default speed.
        var walkDistance = (transform.position - endPosition).magnitude * 2;
        walkTime = walkDistance / Speed;
        return walkTime;
    }

    private void Register()
    {
        if (_human)
        {
            _human.Waypoint.ValueChanged += OnWaypointUpdated;
        }
    }

    private void UnRegister()
    {
        if (_human && _human.Waypoint != null)
        {
            _human.Waypoint.ValueChanged -= OnWaypointUpdated;
        }
    }

    private void OnWaypointUpdated(WaypointController waypoint)
    {
        // Setting the same waypoint again is ignored; this also stops the re-entry when
        // OnPathEnded sets the presenter's waypoint to null.
        if (waypoint == _targetWaypoint.Value)
        {
            return;
        }

        if (waypoint != null)
        {
            if (_executePathCoroutine != null)
            {
                StopCoroutine(_executePathCoroutine);
            }
            if (_findPathCoroutine != null)
            {
                StopCoroutine(_findPathCoroutine);
            }

            IsInPathSearching = false;
            _targetWaypoint.Set(waypoint);
            UpdatePath();
        }
        else
        {
            StopMove();
            OnPathEnded();
        }
    }

    private void UpdatePath()
    {
        var startPos = _human.Controller.Position.Value;
        IsInPathSearching = true;
        _findPathCoroutine = StartCoroutine(_pathExecutor.StartPathCoroutine(startPos, _targetWaypoint.Value, OnPathCalculated, _highPriority));
    }

    private void OnPathCalculated()
    {
        // The flag is cleared here and by any new waypoint, so a late or repeated search callback
        // does not start a second walk.
        if (!IsInPathSearching)
        {
            Debug.LogWarning("Second pathfind callback was called");
            return;
        }
        IsInPathSearching = false;

        if (_executePathCoroutine != null)
        {
            StopCoroutine(_executePathCoroutine);
        }
        _executePathCoroutine = StartCoroutine(ExecutePathCoroutine());
    }

    private IEnumerator ExecutePathCoroutine()
    {
        // With no path (a target in the node the human stands on) he walks straight to the target.
        var currentWaypoint = _pathExecutor.GetNextWaypoint() ?? _targetWaypoint.Value;
        if (currentWaypoint == null)
        {
            _isMoving.Set(false);
            yield break;
        }
        
        _isMoving.Set(true);

        var lastPoint = false;
        var nextPosition = currentWaypoint.GetPosition();
        while (true)
        {
            var oldPoint = _human.Controller.Position.Value;
            var maxDelta = Speed * Time.deltaTime;
            if (currentWaypoint != null)
            {
                // Squared values avoid square roots. Example: at Speed 1.33 and a 0.02 s frame,
                // maxDelta is 0.0266 and sqrDelta is about 0.000708, so a waypoint 0.01 m away
                // (0.0001 squared) is skipped this frame.
                var sqrDelta = Mathf.Pow(maxDelta, 2);
                var sqrMovementDistance = 0f;
                while (sqrMovementDistance < sqrDelta && currentWaypoint != null)
                {
                    sqrMovementDistance = (nextPosition - oldPoint).sqrMagnitude;
                    if (sqrDelta > sqrMovementDistance)
                    {
                        var wp = _pathExecutor.GetNextWaypoint();
                        // The executor returning the same waypoint means there is nothing further
                        // to skip to.
                        if (currentWaypoint == wp)
                        {
                            break;
                        }
                        currentWaypoint = wp;
                        if (currentWaypoint == null)
                        {
                            break;
                        }
                        nextPosition = currentWaypoint.GetPosition();

                    }
                }
            }

            var newPoint = CalculateNextPoint(nextPosition, maxDelta);
            UpdatePositionWithDirection(oldPoint, newPoint);

            // After the last waypoint the human keeps moving toward the final position until a
            // frame moves less than about 0.032 m (squared 0.001).
            if (lastPoint)
            {
                if (Vector3.SqrMagnitude(oldPoint - newPoint) < 0.001f)
                {
                    break;
                }
            }
            else
            {
                // A waypoint counts as reached once the new position lies inside it, not only at
                // its exact position.
                if (currentWaypoint == null || currentWaypoint.ContainsPosition(newPoint))
                {
                    currentWaypoint = _pathExecutor.GetNextWaypoint();
                    if (currentWaypoint == null)
                    {
                        lastPoint = true;
                    }
                    else
                    {
                        nextPosition = currentWaypoint.GetPosition();
                    }
                }
            }

            yield return null;
        }

        _isMoving.Set(false);
        OnPathEnded();
        IsInPathSearching = false;
    }

    private void UpdatePositionWithDirection(Vector3 oldPoint, Vector3 newPoint)
    {
        _human.Controller.Position.Set(newPoint);

        // A zero step keeps the previous Direction instead of normalizing a zero vector.
        if (newPoint != oldPoint)
        {
            Direction = (newPoint - oldPoint).normalized;
        }

        if (IsInViewport(newPoint))
        {
            var direction = GetDirection(oldPoint, newPoint);
            UpdateHumanOrientation(direction);
        }
    }

    private bool IsInViewport(Vector3 point)
    {
        var viewportPoint = Camera.main.WorldToViewportPoint(point);
        // Accepts points up to a quarter screen outside left, right and top, and half a screen
        // below, so facing only updates on or near the screen.
        return viewportPoint.x <= 1.25f && viewportPoint.x >= -0.25f && viewportPoint.y <= 1.25f && viewportPoint.y >= -0.5f;
    }

    private Vector3 CalculateNextPoint(Vector3 destination, float maxDelta)
    {
        var newPoint = Vector3.MoveTowards(_human.Controller.Position.Value, destination, maxDelta);
        return newPoint;
    }
    
    private void OnPathEnded()
    {
        if (_targetWaypoint.Value != null)
        {
            LastTargetWaypoint.Set(_targetWaypoint.Value);
        }

        _targetWaypoint.Set(null);
        _human.Waypoint.Set(null);
        var parameters = new Hashtable();
        var notification = new Notification(this, parameters);
        _human.InnerNotificationManager.PostNotification("WaypointEndedNotification", notification);
    }

    public bool IsReturnTrip(Vector3 newPosition)
    {
        var newDirection = (newPosition - transform.position).normalized;
        var angle = Vector3.Angle(Direction, newDirection) * Mathf.Deg2Rad;

        // A cosine of 0.25 or less means a turn of about 75.5 degrees or more from the current
        // Direction.
        return Mathf.Cos(angle) <= 0.25f;
    }

    struct MovingDirection
    {
        public float Angle;
        public Vector3 Side;
    }

    private MovingDirection GetDirection(Vector3 prevPosition, Vector3 newPosition)
    {
        var movingDirection = newPosition - prevPosition;
        // Only horizontal movement counts toward the facing.
        movingDirection.y = 0;

        var vec = new Vector3(0f, 0f, -1f);
        var destRotation = Quaternion.Euler(0f, 310f, 0f);
        // The reference is the −z axis turned 310 degrees about y; the angle to it and the sign of
        // the cross product's y split movement into front/back and left/right.
        vec = destRotation * vec;

        return new MovingDirection()
        {
            Angle = Vector3.Angle(vec, movingDirection),
            Side = Vector3.Cross(vec, movingDirection)
        };
    }

    private void UpdateHumanOrientation(MovingDirection direction)
    {
        var front = direction.Angle < 90;
        var left = direction.Side.y > 0;

        // Movement under 90 degrees from the reference counts as front, and a positive cross
        // product y counts as left; both are passed negated to the Orientation constructor.
        _human.Orientation.Set(new HumanUtilities.Orientation(!left, !front));
    }
}
