/*
 * A graph kept as an explicit list of nodes plus a list of directed connections. Its nodes are
 * either walkable leaf positions or nodes that stand for nested graphs. Spatial queries recurse
 * into the nested graphs through each graph's own node. GetNode creates that node lazily, and
 * AddNode sets it as the parent of every added node.
 */
using System.Collections.Generic;
using System.Linq;
using PathfindingSystem.DataStructures;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem.Hierarchical
{
    public class Graph : IIndexedGraph
    {
        [JsonProperty("l")] [System.Obsolete] public List<Node> _nodes;

        [JsonProperty("m")] public List<Connection> Connections;

        [System.Obsolete]
        [JsonProperty("c")] public Node _node;

        public Graph()
        {
            _nodes = new List<Node>();
            Connections = new List<Connection>();
        }

        [JsonIgnore]
        public IEnumerable<Node> Nodes { get { return _nodes; } }

        public Node this[int index] { get { return _nodes[index]; } }

        public int NodesCount { get { return _nodes.Count; } }

        public void AddNode(Node node)
        {
            // Calls GetNode first, so the added node's parent is this graph's own node, created if
            // needed.
            node.ParentNode = GetNode();
            _nodes.Add(node);
        }

        /// <summary>
        ///     Remove node from graph
        /// </summary>
        public void RemoveNode(Node node)
        {
            _nodes.Remove(node);
        }

        public int IndexOf(Node node)
        {
            return _nodes.IndexOf(node);
        }

        public Node GetNode()
        {
            // Created once and reused, so every node added later shares the same parent node.
            if (_node == null)
                _node = new Node { InnerGraph = this, IsGraph = true };
            return _node;
        }

        public IEnumerable<Connection> GetConnections(Node fromNode)
        {
            // A linear scan over all connections. It returns a new list, which is empty when no
            // connection starts at fromNode.
            return Connections.FindAll(c => c.FromNode == fromNode);
        }

        public IEnumerable<Node> GetNodesInRadius(Vector3 center, float radius)
        {
            var result = new List<Node>();
            float sqrRadius = radius * radius;

            foreach (Node node in Nodes)
            {
                if (node.IsGraph)
                {
                    // Takes the point at most radius distance from the center toward the inner
                    // graph's position, and searches that graph only if the point lies inside it.
                    Vector3 innerGraphPoint = Vector3.ClampMagnitude(node.InnerGraph.GetNode().WorldPosition - center, radius) +
                                              center;
                    // For example, with center (0,0,0), radius 5 and an inner graph at (20,0,0),
                    // the point tested is (5,0,0).
                    if (node.InnerGraph.ContainsPosition(innerGraphPoint))
                        result.AddRange(node.InnerGraph.GetNodesInRadius(center, radius));
                }
                else
                {
                    if ((node.WorldPosition - center).sqrMagnitude <= sqrRadius)
                        result.Add(node);
                }
            }
            return result;
        }
        public bool ContainsNode(Node node)
        {
            return _nodes.Any(n => n == node);
        }

        public bool ContainsPosition(Vector3 worldPosition)
        {
            // Only nested graphs count, so a graph holding only leaf nodes never contains a
            // position.
            foreach (Node node in Nodes)
            {
                if (node.IsGraph && node.InnerGraph.ContainsPosition(worldPosition))
                    return true;
            }
            return false;
        }

        public Node GetClosestNode(Vector3 worldPosition)
        {
            Node node = null;
            float minDist = float.MaxValue;
            bool containsPoint = false;
            foreach (Node item in Nodes)
            {
                // This parses as (containsPoint and a nested graph that lacks the point) or an
                // unwalkable leaf. Unwalkable leaves are always skipped. Once a nested graph
                // containing the point is found, other nested graphs are skipped, while leaves
                // still compete.
                if (containsPoint && (item.IsGraph && !item.InnerGraph.ContainsPosition(worldPosition)) ||
                    (!item.IsGraph && !item.Walkable))
                    continue;
                // The first nested graph that contains the point resets the best distance, so it
                // beats any closer candidate seen before it.
                if (!containsPoint && item.IsGraph && item.InnerGraph.ContainsPosition(worldPosition))
                {
                    containsPoint = true;
                    minDist = float.MaxValue;
                }
                float d = (item.WorldPosition - worldPosition).sqrMagnitude;
                if (d < minDist)
                {
                    minDist = d;
                    node = item;
                }
            }
            // A winning nested graph is searched in turn, so the result is a node inside it.
            if (node != null && node.IsGraph)
                node = node.InnerGraph.GetClosestNode(worldPosition);
            return node;
        }
    }
}
