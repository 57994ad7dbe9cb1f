using System.Collections.Generic;
using PathfindingSystem.Hierarchical;
using UnityEngine;

namespace PathfindingSystem
{
    /// <summary>
    /// A walkable graph: its own wrapper node, the directed connections out of a node and the
    /// position queries.
    /// </summary>
    public interface ISimpleGraph
    {
        Node GetNode();

        IEnumerable<Connection> GetConnections(Node fromNode);

        IEnumerable<Node> GetNodesInRadius(Vector3 center, float radius);

        bool ContainsPosition(Vector3 worldPosition);

        Node GetClosestNode(Vector3 worldPosition);
    }
}
