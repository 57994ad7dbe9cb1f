/*
 * A waypoint over the sphere of radius around its centre. It collects the graph nodes inside it,
 * falling back to the one closest node, and every GetNode call draws one of them at random,
 * favouring low Weight.
 */
using System.Collections.Generic;
using PathfindingSystem.Hierarchical;
using UnityEngine;
using System.Linq;

namespace PathfindingSystem {
    public class RadiusWaypointController : WaypointController {
        private List<Node> _nodes;

        /// <summary>
        /// Leaves _nodes null, so Init must run before GetNode or GetPosition.
        /// </summary>
        [System.Obsolete]
        public RadiusWaypointController()
            : base(null, Vector3.zero, 1f) {
            
        }

        public RadiusWaypointController(CityPathfindingSystem pathfindingSystem, Vector3 position, float radius) 
            : base(pathfindingSystem, position, radius) {
            _nodes = GetNodes();
        }

        private List<Node> GetNodes() {
            List<Node> nodes = _pathfindingSystem.GetNodesGetNodesInRadius(_position, _radius).ToList();
            if (nodes.Count == 0) {
                nodes.Add(_pathfindingSystem.GetClosestNode(_position));
            }
            return nodes;
        }

        private Node GetTargetNode() {
            if (_nodes.Count == 0) {
                return null;
            }

            float[] interestWeights = new float[_nodes.Count];
            float allInterestWeights = 0;
            for (int idx = 0; idx < _nodes.Count; idx++) {
                // A node's chance is proportional to 1/Weight, and weight 0 counts like weight 1.
                // Example: weights 0, 1, 4 give 1, 1, 0.25, total 2.25; a draw of 2.1 passes the
                // running sums 1 and 2 and picks the third node.
                interestWeights[idx] = Mathf.Abs(_nodes[idx].Weight) < 0.001f ? 1f : 1f / _nodes[idx].Weight;
                allInterestWeights += interestWeights[idx];
            }

            float randomInterestWeight = Random.Range(0f, allInterestWeights);
            allInterestWeights = 0;
            for (int idx = 0; idx < interestWeights.Length; idx++) {
                allInterestWeights += interestWeights[idx];
                if (randomInterestWeight <= allInterestWeights) {
                    return _nodes[idx];
                }
            }

            // Reached only if no running sum reaches the draw.
            return _nodes[Random.Range(0, _nodes.Count)];
        }

        public override void Init(CityPathfindingSystem pathfindingSystem) {
            base.Init(pathfindingSystem);
            _nodes = GetNodes();
        }

        /// <summary>
        /// Each call draws afresh, so this position and a separate GetNode call can refer to
        /// different nodes.
        /// </summary>
        public override Vector3 GetPosition() {
            return GetNode().WorldPosition;
        }

        public override Node GetNode() {
            return GetTargetNode();
        }

        public override bool ContainsPosition(Vector3 position) {
            // The test is strict: with radius 2, a point exactly 2 away is outside.
            return (position - _position).sqrMagnitude < _sqrRadius;
        }
    }
}
