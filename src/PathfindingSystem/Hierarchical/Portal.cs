using System;
using System.Runtime.Serialization;
using PlayFab.Json;

namespace PathfindingSystem.Hierarchical {
    /// <summary>
    /// Объект, описывающий связь 2 графов(которые относитсятся к 1 уровню)
    /// </summary>
    public class Portal {
        /// <summary>
        /// Нода, которая является концом связи графов
        /// </summary>
        [JsonIgnore]
        public Node FromNode {
            get {
                // After deserialization only the parent graph and index are set, so the node is
                // resolved lazily on first access.
                if (_fromNode == null && _fromNodeParentGraph != null) {
                    _fromNode = _fromNodeParentGraph[_fromNodeIndex];
                }
                return _fromNode;
            }
            set { _fromNode = value; }
        }

        /// <summary>
        /// Граф, на который указывает портал
        /// </summary>
        [JsonProperty("w")]
        public IIndexedGraph ToGraph { get; set; }

        /// <summary>
        /// Стоймость пути, через который можно попасть на другой граф
        /// </summary>
        [JsonProperty("x")]
        public int Cost { get; set; }


        [Obsolete("For serialization only")]
        [JsonProperty("u")]
        public IIndexedGraph _fromNodeParentGraph;
        [Obsolete("For serialization only")]
        [JsonProperty("v")]
        public int _fromNodeIndex;
        private Node _fromNode;

        /// <summary>
        /// Stores the node as graph plus index so the node itself is not serialized; skipped when
        /// the node has no parent graph or that graph is not indexable.
        /// </summary>
        [OnSerializing]
        internal void BeforeSerializtion(StreamingContext context) {
            if (FromNode.ParentNode == null || !FromNode.ParentNode.IsGraph) {
                return;
            }
            _fromNodeParentGraph = FromNode.ParentNode.InnerGraph as IIndexedGraph;

            if (_fromNodeParentGraph != null) {
                _fromNodeIndex = _fromNodeParentGraph.IndexOf(FromNode);
            }
            
        }

    }
}
