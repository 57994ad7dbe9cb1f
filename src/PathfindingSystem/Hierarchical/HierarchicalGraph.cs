/*
 * A graph built from levels of nested graphs, stored in a dictionary from level number to records.
 * Each record holds a graph, its parent and the children registered under it, and the class also
 * keeps a list of portals between graphs. Level 0 holds the top graphs: position and containment
 * queries start there and descend through GetClosestNode, while GetConnections reads level 1.
 * GetNodeAtLevel climbs from a node to the graph node that contains it at a lower-numbered level.
 * Records are serialized before portals.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem.Hierarchical
{
    public class HierarchicalGraph : ISimpleGraph
    {
        public class GraphRecord
        {
            [JsonProperty("s")] public IIndexedGraph Graph;
            [JsonProperty("t")] public IIndexedGraph Parent;

            /// <summary>
            /// Not serialized, so the level and children are known only for graphs added through
            /// AddGraph.
            /// </summary>
            [JsonIgnore] public int level;

            [JsonIgnore] public List<IIndexedGraph> ChildrenGraphs = new List<IIndexedGraph>();

            public Node GetNode()
            {
                return Graph.GetNode();
            }
        }
        [System.Obsolete]
        [JsonProperty("c")] public Node _node;

        [JsonProperty("q", Order = 1)]
        [System.Obsolete]
        public Dictionary<int, List<GraphRecord>> _graphs =
            new Dictionary<int, List<GraphRecord>>();

        [JsonProperty("r", Order = 2)]
        public readonly List<Portal> Portals = new List<Portal>();

        public HierarchicalGraph()
        {
        }

        public void AddGraph(IIndexedGraph graph, IIndexedGraph parent, int level)
        {
            if (!_graphs.ContainsKey(level))
                _graphs[level] = new List<GraphRecord>();
            _graphs[level].Add(new GraphRecord
            {
                Graph = graph,
                level = level,
                Parent = parent
            });
            // Links the child only when the parent's record is already at level - 1. That level
            // must already have a list, or the dictionary lookup throws.
            if (parent != null && level > 0)
            {
                GraphRecord parentRecord = _graphs[level - 1].Find(g => g.Graph == parent);
                if (parentRecord != null)
                {
                    parentRecord.ChildrenGraphs.Add(graph);
                }
            }
        }

        public int LevelsCount
        {
            // Counts distinct level keys, so levels 0 and 2 without level 1 count as 2.
            get { return _graphs.Keys.Count; }
        }

        public Node GetNodeAtLevel(int inputLevel, Node node, int outputLevel)
        {
            // Returns the node unchanged when asked for the same level or a deeper one.
            if (inputLevel <= outputLevel)
                return node;
            Node result = node;
            Node currentNode = node;
            // Each step finds the graph at level i + 1 that contains the current node and moves to
            // that graph's node. For input level 2 and output level 0 this takes two steps and
            // ends at the node of the level-1 graph that holds it.
            for (int i = inputLevel - 1; i >= outputLevel; i--)
            {
                var parentGraphRecord = _graphs[i + 1].Find(g => g.Graph.ContainsNode(currentNode));
                if (parentGraphRecord == null)
                {
                    Debug.LogError("GetNodeAtLevel: parent graph not found");
                    // Returns the last node reached before the failed step.
                    return result;
                }
                currentNode = parentGraphRecord.GetNode();
                result = currentNode;
            }
            return result;
        }

        public Portal[] GetPortals(ISimpleGraph toGraph, ISimpleGraph fromGraph)
        {
            // Matches the source graph through the parent of each portal's start node, which is
            // the source graph's own node.
            return Portals.FindAll(p => p.ToGraph == toGraph && p.FromNode.ParentNode == fromGraph.GetNode()).ToArray();
        }

        public Node GetNode()
        {
            if (_node == null)
                _node = new Node { InnerGraph = this, IsGraph = true };
            return _node;
        }

        public IEnumerable<Connection> GetConnections(Node fromNode)
        {
            var result = new List<Connection>();
            // Only level-1 graphs are searched, and only the first one containing fromNode
            // supplies connections; if none contains it, the list is empty.
            for (int i = 0; i < _graphs[1].Count; i++)
            {
                if (!_graphs[1][i].Graph.ContainsNode(fromNode))
                    continue;
                result.AddRange(_graphs[1][i].Graph.GetConnections(fromNode));
                break;
            }
            return result;
        }

        private Connection[] GetPortalConnections(Node fromNode)
        {
            List<Portal> portals = Portals.FindAll(p => p.FromNode == fromNode);
            if (portals.Count == 0)
                return new Connection[0];
            var result = new Connection[portals.Count];
            for (int i = 0; i < portals.Count; i++)
            {
                // Each portal becomes a connection that ends at the destination graph's node and
                // keeps the portal's cost.
                result[i] = new Connection { Cost = portals[i].Cost, FromNode = portals[i].FromNode, ToNode = portals[i].ToGraph.GetNode() };
            }
            return result;
        }

        public IEnumerable<Node> GetNodesInRadius(Vector3 center, float radius)
        {
            List<Node> result = new List<Node>();
            for (int i = 0; i < _graphs[0].Count; i++)
            {
                var graph = _graphs[0][i];
                Vector3 projectedPoint = center;
                // The centre alone decides which top-level graphs are searched, so a graph whose
                // area excludes the centre adds nothing, even if the radius overlaps it.
                if (graph.Graph.ContainsPosition(projectedPoint))
                    result.AddRange(graph.Graph.GetNodesInRadius(center, radius));
            }
            return result;
        }

        public bool ContainsNode(Node node)
        {
            for (int i = 0; i < _graphs[0].Count; i++)
            {
                if (_graphs[0][i].Graph.ContainsNode(node))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ContainsPosition(Vector3 worldPosition)
        {
            for (int i = 0; i < _graphs[0].Count; i++)
            {
                if (_graphs[0][i].Graph.ContainsPosition(worldPosition))
                    return true;
            }
            return false;
        }

        public Node GetClosestNode(Vector3 worldPosition)
        {
            Node result = null;
            for (int i = 0; i < _graphs[0].Count; i++)
            {
                Node node = _graphs[0][i].Graph.GetClosestNode(worldPosition);
                if (node == null)
                    continue;
                // A candidate is kept only if it is strictly closer than the current best, so ties
                // go to the earlier graph.
                if (result != null && (result.WorldPosition - worldPosition).sqrMagnitude <= (node.WorldPosition - worldPosition).sqrMagnitude)
                    continue;
                // Unwalkable leaf nodes are skipped, while graph nodes are kept and searched
                // below.
                if (!node.IsGraph && !node.Walkable)
                    continue;
                result = node;
            }
            if (result != null && result.IsGraph)
                result = result.InnerGraph.GetClosestNode(worldPosition);
            return result;
        }
    }
}
