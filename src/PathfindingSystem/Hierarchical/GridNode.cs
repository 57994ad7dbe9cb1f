/*
 * A grid-placed node, addressed by Xindex and Yindex, whose neighbours come from its GridGraph
 * instead of the parent graph's connections. Grid is left out of JSON, so it must be set again
 * before neighbours appear.
 */
using System.Collections.Generic;
using PlayFab.Json;

namespace PathfindingSystem.Hierarchical {
    public class GridNode : Node {

        public GridNode() {

        }

        /// <summary>
        /// Copies only WorldPosition; indexes, Grid, weights and parent keep their defaults.
        /// </summary>
        public GridNode(Node node) {
            this.WorldPosition = node.WorldPosition;
        }

        [JsonProperty("o")]
        public int Xindex { get; set; }
        [JsonProperty("p")]
        public int Yindex { get; set; }

        [JsonIgnore]
        public GridGraph Grid { get; set; }


        public override IEnumerable<Node> Neighbours {
            get {
                if (Grid == null) {
                    yield break;
                }

                foreach (GridNode node in Grid.GetNeighbours(Xindex, Yindex)) {
                    yield return node;
                }
            }
        }
    }
}
