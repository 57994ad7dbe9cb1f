/*
 * A waypoint at one exact position, counted as reached when a point comes within a fixed radius of
 * it, and tied to the pathfinding node for that spot.
 */
using System;
using PathfindingSystem.Hierarchical;
using UnityEngine;

namespace PathfindingSystem
{
    public class ExactPositionWaypointController : WaypointController
    {
        private const float PositionCheckRadius = 0.5f;
        private Node _node;
        [Obsolete]
        public ExactPositionWaypointController() : base(null, Vector3.zero, PositionCheckRadius) {}

        /// <summary>
        /// Uses the node's world position and keeps that node without a lookup.
        /// </summary>
        public ExactPositionWaypointController(CityPathfindingSystem pathfindingSystem, Node node) : base(pathfindingSystem, node.WorldPosition, PositionCheckRadius)
        {
            _node = node;
        }

        /// <summary>
        /// Keeps the given position as the waypoint's position and snaps the node to the
        /// pathfinding system's closest node.
        /// </summary>
        public ExactPositionWaypointController(CityPathfindingSystem pathfindingSystem, Vector3 position) : base(pathfindingSystem, position, PositionCheckRadius)
        {
            _node = pathfindingSystem.GetClosestNode(_position);
        }

        /// <summary>
        /// Looks the node up again from the stored position; this is how the parameterless
        /// constructor gets a node.
        /// </summary>
        public override void Init(CityPathfindingSystem pathfindingSystem)
        {
            base.Init(pathfindingSystem);
            _node = pathfindingSystem.GetClosestNode(_position);
        }


        public override Vector3 GetPosition()
        {
            return _position;
        }

        public override Node GetNode()
        {
            return _node;
        }

        public override bool ContainsPosition(Vector3 position)
        {
            // Compares squared distances, so no square root is taken.
            return (position - _position).sqrMagnitude < _sqrRadius;
        }
    }
}
