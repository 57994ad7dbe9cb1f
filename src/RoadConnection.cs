/*
 * Describes a road link that serializes to JSON under short keys, plus a state object pairing a
 * connection with a computed priority. Weight and EditorWeight both read the obsolete _weight
 * field, and ToCrossRoad exposes _toCrossRoad read-only.
 */
using UnityEngine;
using System;
using PlayFab.Json;

public class RoadConnectionState
{
    public RoadConnection Connection;
    /// <summary>
    /// Only Connection goes to JSON; Priority and Suspicion exist only in memory.
    /// </summary>
    [JsonIgnore]
    public float Priority;
    [JsonIgnore]
    public bool Suspicion = false;
}

public class RoadConnection
{
    [JsonProperty("t")]
    public TypeConnection Type;
    [JsonProperty("w"),Obsolete]
    public int _weight;
    [JsonProperty("tcr"), Obsolete]
    public CrossRoad _toCrossRoad;
    [JsonIgnore]
    public int EditorWeight
    {
        get
        {
            return _weight;
        }
    }
    [JsonIgnore]
    public CrossRoad ToCrossRoad
    {
        get
        {
            return _toCrossRoad;
        }
    }
    [JsonIgnore]
    public virtual int Weight
    {
        get
        {
            return _weight;
        }
    }
    [JsonIgnore]
    public int AgentsEntryCount
    {
        get
        {
            return _agentsEntryCount;
        }
    }

    /// <summary>
    /// Counts UseRoad calls on this instance, starting at zero.
    /// </summary>
    int _agentsEntryCount;
    public virtual void Init()
    {
    }
    /// <summary>
    /// Both totals are ignored in this base version, which returns a new state at priority 0.
    /// </summary>
    public virtual RoadConnectionState GetPriorityRoute(int totalWeight, int totalAgents)
    {
       RoadConnectionState route = new RoadConnectionState();
        route.Connection = this;
        route.Priority = 0;
        return route;
    }
    public virtual void UseRoad()
    {
        _agentsEntryCount += 1;
    }

}
