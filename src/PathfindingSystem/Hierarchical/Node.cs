/*
 * A vertex that can itself hold an InnerGraph of child nodes and points upward through ParentNode.
 * Weights are clamped to be non-negative and summed in TotalWeight, which portal scoring adds to
 * distance. Neighbours come from connections in the parent's graph.
 */
using System.Collections.Generic;
using PathfindingSystem.Hierarchical;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem.Hierarchical {
    public class Node {
        [JsonProperty("d")]
        public Vector3 WorldPosition { get; set; }

        [JsonProperty("f")]
        public ISimpleGraph InnerGraph { get; set; }
        [JsonProperty("g")]
        public bool IsGraph { get; set; }

        [JsonProperty("y")]
        public bool Walkable;
        [JsonProperty("z")]
        public bool Highlighted;

        private int _weight = 0;
        [JsonProperty("h")]
        public int Weight {
            get { return _weight; }
            // Negative input becomes 0, for example -5 is stored as 0.
            set { _weight = Mathf.Clamp(value, 0, int.MaxValue); }
        }

        private int _staticWeight = 0;
        [JsonProperty("sw")]
        public int StaticWeight {
            get { return _staticWeight; }
            set { _staticWeight = Mathf.Clamp(value, 0, int.MaxValue); }
        }

        [JsonIgnore]
        public int TotalWeight {
            get { return _staticWeight + _weight; }
        }

        [JsonIgnore]
        public virtual IEnumerable<Node> Neighbours {
            get {
                // A top-level node, or one whose parent holds no graph, has no neighbours.
                if (ParentNode == null || !ParentNode.IsGraph) {
                    yield break;
                }

                foreach (Connection connection in ParentNode.InnerGraph.GetConnections(this)) {
                    yield return connection.ToNode;
                }
            }
        }

        [JsonProperty("ab")]
        public Node ParentNode { get; set; }

        private Vector3? _localPosition;
        [JsonProperty("ac")]
        public Vector3 LocalPosition {
            get {
                // Computed once, then cached. Later changes to WorldPosition or ParentNode do not
                // refresh it. Example: world (10,0,5) under a parent at (8,0,0) caches (2,0,5).
                if (_localPosition == null) {
                    if (ParentNode != null) {
                        _localPosition = WorldPosition - ParentNode.WorldPosition;
                    }
                    else {
                        _localPosition = WorldPosition;
                    }
                }

                return _localPosition.Value;
            }

            // Writing also moves WorldPosition to the value plus the parent's position, or to the
            // value itself without a parent.
            set {
                _localPosition = value;
                if (ParentNode != null) {
                    WorldPosition = _localPosition.Value + ParentNode.WorldPosition;
                }
                else {
                    WorldPosition = _localPosition.Value;
                }
            }
        }
    }
}
