/*
 * Holds a route's node sequence and finish node, indexable through IIndexable, and edited in place
 * as parts of it are refined. Each splice builds a new array and swaps it in, so an array read
 * earlier from PathNodes keeps the old contents.
 */
using System;
using PathfindingSystem.Hierarchical;
using PathfindingSystem.DataStructures;
using Utilities;
using JetBrains.Annotations;

namespace PathfindingSystem {
    /// <summary>
    /// Data transferrable object class, that contains nodes list, accessable by index. 
    /// </summary>
    public class Path : IIndexable<Node> {
        private Node _finishNode;
        private Node[] _pathNodes;

        public Path(Node startNode, Node finishNode, Node[] pathNodes) {
            _finishNode = finishNode;
            _pathNodes = pathNodes;
        }

        [Obsolete("For debug only")]
        public Node[] PathNodes { get { return _pathNodes; } }
        public int NodesCount { get { return _pathNodes.Length; } }

        public Node FinishNode {
            get { return _finishNode; }
        }

        public void RemoveNodeAt(int index) {
            _pathNodes = _pathNodes.RemoveAt(index);
        }

        /// <summary>
        /// Inserts the segment before index indexFrom and drops nothing. Example: [A,B,C] with
        /// indexFrom 1 and [X,Y] gives [A,X,Y,B,C]. An index of 0 prepends, and one past the end
        /// appends.
        /// </summary>
        public void InsertSegment(int indexFrom, Node[] segment) {
            int totalCount = segment.Length + _pathNodes.Length;
            Node[] pathNodes = new Node[totalCount];
            int previousPathIdx = 0;
            int currentSegmentIdx = 0;
            for (int currentPathIdx = 0; currentPathIdx < totalCount; currentPathIdx++) {
                if (currentPathIdx < indexFrom && previousPathIdx < _pathNodes.Length) {
                    pathNodes[currentPathIdx] = _pathNodes[previousPathIdx];
                    previousPathIdx++;
                }
                else if (currentSegmentIdx < segment.Length) {
                    pathNodes[currentPathIdx] = segment[currentSegmentIdx];
                    currentSegmentIdx++;
                }
                else if (previousPathIdx < _pathNodes.Length) {
                    pathNodes[currentPathIdx] = _pathNodes[previousPathIdx];
                    previousPathIdx++;
                }
            }
            _pathNodes = pathNodes;
        }

        /// <summary>
        /// Replaces old nodes indexFrom through indexTo inclusive with the segment. Example:
        /// [A,B,C,D] with 1..2 and [X] has totalCount 4 + 1 - 2 = 3; A is copied, X is written and
        /// the read index jumps to 3, then D, giving [A,X,D].
        /// </summary>
        public void InsertSegment(int indexFrom, int indexTo, Node[] segment) {
            int totalCount = segment.Length + _pathNodes.Length - (indexTo - indexFrom + 1);
            var pathNodes = new Node[totalCount];
            int previousPathIdx = 0;
            int currentSegmentIdx = 0;
            for (int currentPathIdx = 0; currentPathIdx < totalCount; currentPathIdx++) {
                if (currentPathIdx < indexFrom && previousPathIdx < _pathNodes.Length) {
                    pathNodes[currentPathIdx] = _pathNodes[previousPathIdx];
                    previousPathIdx++;
                }
                else if (currentSegmentIdx < segment.Length) {
                    pathNodes[currentPathIdx] = segment[currentSegmentIdx];
                    currentSegmentIdx++;
                    previousPathIdx = indexTo + 1;
                }
                else if (Math.Max(previousPathIdx, indexTo + 1) < _pathNodes.Length) {
                    previousPathIdx = Math.Max(previousPathIdx, indexTo + 1);
                    pathNodes[currentPathIdx] = _pathNodes[previousPathIdx];
                    previousPathIdx++;
                }
            }
            _pathNodes = pathNodes;

        }

        #region IIndexable

        public int Count { get { return _pathNodes.Length; } }

        public Node this[int idx] { get { return _pathNodes[idx]; } }

        #endregion
    }
}
