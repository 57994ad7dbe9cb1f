/*
 * Two A* heuristics that score a node by ten times its rounded squared straight-line distance to
 * the goal. One adds the node's static weight and the other adds its total weight.
 */
using PathfindingSystem.DataStructures;
using PathfindingSystem.Hierarchical;
using PathfindingSystem.DataStuctures;
using UnityEngine;

namespace PathfindingSystem
{
    public class ManhattanDistanceHeuristic : IHeuristic
    {
        public ManhattanDistanceHeuristic(Node goalNode)
        {
            GoalNode = goalNode;
        }

        public Node GoalNode { get; private set; }

        public int Estimate(Node toNode)
        {
            // An offset of (3,0,4) gives 25 * 10 = 250, plus StaticWeight.
            return Mathf.Abs(Mathf.RoundToInt((GoalNode.WorldPosition - toNode.WorldPosition).sqrMagnitude*10)) + toNode.StaticWeight;
        }
    }

    public class ManhattanDistanceWeightsHeuristic : IHeuristic
    {
        public ManhattanDistanceWeightsHeuristic(Node goalNode)
        {
            GoalNode = goalNode;
        }

        public Node GoalNode { get; private set; }

        public int Estimate(Node toNode)
        {
            return Mathf.Abs(Mathf.RoundToInt((GoalNode.WorldPosition - toNode.WorldPosition).sqrMagnitude*10)) + toNode.TotalWeight;
        }
    }
}
