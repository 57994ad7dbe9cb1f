/*
 * Moves a citizen along a chain of cross roads, one step per GetNextConnection call. The first
 * call picks the nearest non-building cross road and returns a plain connection to it. The second
 * call asks that road for a connection with no previous road. Later calls pass the road just left.
 * StopSystem clears the chain so the next call starts again from the nearest road.
 */
using UnityEngine;

public class CitizenCrossRoadBehaviour : ICrossRoadBehaviour
{
    private CrossRoad _fromRoad;
    private CrossRoad _toRoad;
    private RoadConnectionState _currentRoadConnection;
    /// <summary>
    /// Set true only when the target came from the nearest-road search, and cleared after the first
    /// GetConnection that uses it, so only the step leaving that road gets it.
    /// </summary>
    private bool _ignoreFunnel;

    public RoadConnectionState CurrentRoadConnection
    {
        get { return _currentRoadConnection; }
    }
    /// <summary>
    /// 获取下一个交叉路口
    /// </summary>
    /// <returns></returns>
    public RoadConnectionState GetNextConnection(Vector3 position)
    {
        // Advances before reading, so on the first call, when there is no connection yet, the
        // fallback wraps the road just chosen as nearest.
        SwitchToNextCrossRoad(position);
        if (_currentRoadConnection != null)
        {
            return _currentRoadConnection;
        }
        return new RoadConnectionState()
        {
            Connection = new SimpleConnection(_toRoad),
        };
    }
    /// <summary>
    /// 移除系统
    /// </summary>
    public void StopSystem()
    {
        _fromRoad = null;
        _toRoad = null;
        _currentRoadConnection = null;
    }
    /// <summary>
    /// 是否在路点的激活范围内
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool InActivateRadius(Vector3 position)
    {
        if (_toRoad != null)
        {
            // Strict less-than, so a point exactly on the radius is outside; returns false while
            // no target road is set.
            return Vector3.Distance(position, _toRoad.GetWaypoint().CenterPosition) < _toRoad.ActivasionRadius;
        }
        return false;
    }
    /// <summary>
    /// 获取最近的交叉路口
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private CrossRoad GetNerestCrossRoad(Vector3 position)
    {
        _ignoreFunnel = true;
        // The search skips building cross roads.
        return Game.Controller.City.CrossRoadSystem.GetNerestCrossRoad(position);
    }
    /// <summary>
    /// 切换到下一个交叉路口
    /// </summary>
    private void SwitchToNextCrossRoad(Vector3 position)
    {
        if (_currentRoadConnection != null)
        {
            // Must read _toRoad and _fromRoad before they shift, since the connection depends on
            // which road the citizen came from.
            _currentRoadConnection = _toRoad.GetConnection(_fromRoad, _ignoreFunnel);
            _fromRoad = _toRoad;
            _toRoad = _currentRoadConnection.Connection.ToCrossRoad;

            _ignoreFunnel = false;
            return;
        }
        if (_toRoad != null)
        {
            // No previous road here, because the walk has only just reached its starting road.
            _currentRoadConnection = _toRoad.GetConnection(null, _ignoreFunnel);
            _fromRoad = _toRoad;
            _toRoad = _currentRoadConnection.Connection.ToCrossRoad;


            _ignoreFunnel = false;
            return;
        }
        _toRoad = GetNerestCrossRoad(position);
    }
}
