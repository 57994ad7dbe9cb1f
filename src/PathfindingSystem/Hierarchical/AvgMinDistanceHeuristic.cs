/*
 * Estimates, for a graph with several outgoing portals, the average path cost inside its parent
 * graph from each other group of exits to the exits that lead into a chosen graph. Portals are
 * grouped by destination graph. Each group is matched to the target exits by the closest pair in
 * straight-line distance, and that pair is then costed with an A* search through the shared
 * pathfinder. A failed search in any group sets the running total to Int32.MaxValue.
 */
using PathfindingSystem.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem.Hierarchical
{
    public class AvgMinDistanceHeuristic
    {
        private readonly Pathfinder _pathFinder;
        private readonly ISimpleGraph _graph;
        private readonly List<Portal> _outgoingPortals;

        private class NodesDistanceData
        {
            public Node From;
            public Node To;
            public float DistanceEstimate;
            public int PathCost;
        }

        public AvgMinDistanceHeuristic(Pathfinder pathfinder, ISimpleGraph parentGraph, List<Portal> outgoingPortals, Node node)
        {
            GoalNode = node;
            _pathFinder = pathfinder;
            _graph = parentGraph;
            _outgoingPortals = outgoingPortals;
        }

        public Node GoalNode { get; private set; }

        public int Estimate(ISimpleGraph toGraph)
        {
            // A lazy query holding the start nodes of portals that lead into toGraph. It runs
            // again on Count() and on every GetClosestNodes call.
            var targetNodes = _outgoingPortals.FindAll(p => p.ToGraph == toGraph).Select(p => p.FromNode);
            if (targetNodes.Count() == 0)
            {
                Debug.LogError("No portals to target node");
                return Int32.MaxValue;
            }
            // With no other exits there is nothing to average, so the estimate is 0.
            List<Portal> portals = _outgoingPortals.FindAll(p => p.ToGraph != toGraph);
            if (portals.Count == 0)
                return 0;
            Dictionary<IIndexedGraph, List<Node>> portalNodes = GetPortalNodes(portals);
            int result = 0;
            foreach (var item in portalNodes)
            {
                int pathEstimate = GetClosestNodes(item.Value, targetNodes).PathCost;
                // Once the total is Int32.MaxValue it stays there, and a negative cost also counts
                // as a failed search.
                if (pathEstimate == Int32.MaxValue || result == Int32.MaxValue || pathEstimate < 0)
                {
                    Debug.LogError("AvgMinDistanceHeuristic: path not found in graph at position" + item.Key.GetNode().WorldPosition);
                    result = Int32.MaxValue;
                }
                else
                {
                    result += pathEstimate;
                }
            }
            // This is an integer average: groups costing 300 and 500 give 800 / 2 = 400.
            return Mathf.Abs(result / portalNodes.Count);
        }

        /// <summary>
        /// Each list created here gets at least one node, so GetClosestNodes always has a pair to
        /// choose.
        /// </summary>
        private Dictionary<IIndexedGraph, List<Node>> GetPortalNodes(List<Portal> portals)
        {
            var result = new Dictionary<IIndexedGraph, List<Node>>();
            foreach (var portal in portals)
            {
                if (!result.ContainsKey(portal.ToGraph))
                    result[portal.ToGraph] = new List<Node>();
                result[portal.ToGraph].Add(portal.FromNode);
            }
            return result;
        }

        private NodesDistanceData GetClosestNodes(IEnumerable<Node> portalNodes, IEnumerable<Node> targetPortalNodes)
        {
            // DistanceEstimate holds squared distances, used only to pick the pair; PathCost comes
            // from the search.
            NodesDistanceData result = new NodesDistanceData { DistanceEstimate = Single.MaxValue };
            foreach (var targetNode in portalNodes)
            {
                foreach (var p in targetPortalNodes)
                {
                    float d = (targetNode.WorldPosition - p.WorldPosition).sqrMagnitude;
                    if (d < result.DistanceEstimate)
                    {
                        result.DistanceEstimate = d;
                        result.From = targetNode;
                        result.To = p;
                    }
                }
            }
            int pathEstimate;
            // The search runs in the parent graph, and its cost comes back through the out
            // parameter.
            _pathFinder.PathfindAstar(_graph, result.From, result.To,
                new ManhattanDistanceHeuristic(result.To), out pathEstimate, false);
            result.PathCost = pathEstimate;
            return result;
        }
    }
}
