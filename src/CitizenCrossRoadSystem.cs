/*
 * Holds the serialized list of cross roads used by citizens, runs each road's Init in list order,
 * and finds the road nearest to a point, leaving out building cross roads.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.Json;

/// <summary>
/// 人的交叉路口管理
/// </summary>
[System.Serializable]
public class CitizenCrossRoadSystem : ICrossRoadSystem
{
    /// <summary>
    /// Stored under the JSON key "cr"; CrossRoads returns this same list and is ignored by JSON so
    /// it is not written twice.
    /// </summary>
    [JsonProperty("cr")]
    [System.Obsolete]
    public List<CrossRoad>            _crossRoads = new List<CrossRoad>();
    [JsonProperty("suspicion")]
    public int SuspicionCooldown;

    [JsonIgnore]
    public List<CrossRoad> CrossRoads
    {
        get { return _crossRoads; }
    }
    //==============================方法==========================
    /// <summary>
    /// 加载
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < _crossRoads.Count; i++)
        {
            _crossRoads[i].Init();
        }
    }
    /// <summary>
    /// 获取最近的交叉路口
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public CrossRoad GetNerestCrossRoad(Vector3 position)
    {
        // A linear scan with a strict comparison keeps the first road on ties, e.g. distances 5,
        // 3, 3 pick the second road; returns null when the list is empty or every road is a
        // building cross road.
        float distance = float.MaxValue;
        CrossRoad road = null;
        for (int i = 0; i < _crossRoads.Count; i++)
        {
            if (_crossRoads[i].IsBuildingCrossRoad)
            {
                continue;
            }
            float f = Vector3.Distance(position, _crossRoads[i].GetWaypoint().CenterPosition);
            if (distance > f)
            {
                road = _crossRoads[i];
                distance = f;
            }
        }
        return road;
    }
}
