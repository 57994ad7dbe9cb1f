/*
 * A directed edge from FromNode to ToNode with an integer cost, serialized under single-letter
 * JSON keys.
 */
using PathfindingSystem.DataStructures;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem.Hierarchical
{
    public class Connection
    {
        [JsonProperty("i")]public int Cost { get; set; }
        [JsonProperty("j")]public Node FromNode { get; set; }
        [JsonProperty("k")]public Node ToNode { get; set; }
    }
}
