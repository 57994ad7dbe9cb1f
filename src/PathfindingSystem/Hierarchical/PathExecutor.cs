/*
 * Walks an agent along a hierarchical path whose entries are either concrete nodes or abstract
 * graph nodes (IsGraph), handing out one waypoint at a time. StartPathCoroutine requests a whole
 * path asynchronously and installs it. Each GetNextWaypoint call then steps over concrete nodes.
 * When it reaches or nears an abstract node, it starts a coroutine on Director.Instance that asks
 * the pathfinding system for the concrete segment and splices it in place of that node, and
 * on-screen stretches ahead may be re-searched locally. Path nodes and their neighbours get extra
 * Weight, tracked in _weightedNodes so Clear can subtract exactly what was added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DependecyInjection;
using UnityEngine;

namespace PathfindingSystem.Hierarchical
{
    public class PathExecutor
    {
        private readonly CityPathfindingSystem _pathfindingSystem;
        private readonly int _precalculationDepth;
        private readonly int _movingWeight;
        private readonly int _neighboursMovingWeight;
        /// <summary>
        /// Amount of Weight this executor has added to each node, with at most one amount per node,
        /// so a node reached both as a path node and as a neighbour is counted once.
        /// </summary>
        private readonly Dictionary<Node, int> _weightedNodes;
        /// <summary>
        /// Host for every coroutine started here; Clear can stop them only because they all run on
        /// this same instance.
        /// </summary>
        private readonly MonoBehaviour _corotineExecutor;
        private WaypointController _currentWaypoint;
        private Path _currentPath;
        private Node _currentNode;
        private Node _currentGraphNode;
        private Node _prevNode;
        /// <summary>
        /// Handle of the running segment expansion, kept so a newer request or Clear can stop it.
        /// </summary>
        private Coroutine _segmentLoadingCoroutine;
        private Coroutine _pathRecalculatonCoroutine;
        private Node _startNode;

        /// <summary>
        /// Set while a segment expansion or local re-search is waiting for its result;
        /// GetNextWaypoint starts no lookahead or re-search while it is set.
        /// </summary>
        private bool _segmentCalculating;
        /// <summary>
        /// Set once lookahead has started expanding the next abstract node; reset when the agent
        /// enters a different graph node, and while set it blocks TryRecalculate.
        /// </summary>
        private bool _nextGraphPrecalculated;
        private bool _highPriority;
        /// <summary>
        /// -1 means no path is installed; otherwise this is the index in _currentPath of the node
        /// the agent is at.
        /// </summary>
        private int _currentNodeIndex = -1;
        /// <summary>
        /// Result handed from the GetPathAsync callback to StartPathCoroutine, which installs it
        /// and then nulls it.
        /// </summary>
        private Path _calculatedPath;

        /// <summary>
        /// Example: movingWeight 10 gives neighbours 2 (20 percent, rounded). A zero movingWeight
        /// disables weighting unless a path is started with highPriority.
        /// </summary>
        public PathExecutor(CityPathfindingSystem pathfindingSystem = null, int movingWeight = 0, int precalculationDepth = 2)
        {
            if (pathfindingSystem == null)
                pathfindingSystem = DependencyResolver<CityPathfindingSystem>.Resolve();
            _pathfindingSystem = pathfindingSystem;
            _movingWeight = movingWeight;
            _neighboursMovingWeight = Mathf.RoundToInt(_movingWeight * 0.2f);
            _precalculationDepth = precalculationDepth;
            _weightedNodes = new Dictionary<Node, int>();
            _corotineExecutor = Director.Instance;
        }

        public Node Destination { get; private set; }

        public Vector3 FinalPosition { get; private set; }

        [Obsolete("For debug only")]
        public Path CurrentPath
        {
            get { return _currentPath; }
        }

        /// <summary>
        /// True while at least one entry lies after the current index; with Count 3 it is true at
        /// index 1 and false at index 2.
        /// </summary>
        public bool HasPath => _currentPath != null && _currentPath.Count > 0 && _currentNodeIndex < _currentPath.Count - 1;

        private Node CurrentNode
        {
            get { return _currentNode; }
            // Releases the weight of the node two steps back: setting A, B, C in turn makes A the
            // previous node when B is set and releases A when C is set, so each node stays
            // weighted until the agent is one node past it. When the old current node is null or a
            // graph node, or movingWeight is 0, the previous node is only forgotten and its
            // recorded weight stays until Clear.
            set
            {
                if (_movingWeight > 0 && _currentNode != null && !_currentNode.IsGraph)
                {
                    if (_prevNode != null)
                        SetNodeWeight(_prevNode, true);
                    _prevNode = _currentNode;
                }
                else
                    _prevNode = null;

                _currentNode = value;
            }
        }

        /// <summary>
        /// Returns without requesting anything when onPathCalculated is null. The loop polls once
        /// per frame until the request's callback fires; Destination is set before StartPath
        /// returns, so it is ready when the path is installed here.
        /// </summary>
        public IEnumerator StartPathCoroutine(Vector3 startPosition, WaypointController destinationWaypoint, Action onPathCalculated, bool highPriority = false)
        {
            if (onPathCalculated == null)
                yield break;

            var pathCalculated = false;
            StartPath(startPosition, destinationWaypoint, () => pathCalculated = true, highPriority);

            while (!pathCalculated)
                yield return null;

            // Only a found path is installed, and it is then nulled so a later request cannot pick
            // it up again.
            if (_calculatedPath != null)
            {
                SetPath(_calculatedPath, Destination);
                _calculatedPath = null;
            }

            onPathCalculated();
        }
        
        [Obsolete]
        public void StartPath(Vector3 startPosition, Vector3 endPosition, Action onPathCalculated)
        {
            // Wraps the end position in an ExactPositionWaypointController, so FinalPosition
            // becomes that exact point rather than the nearest node's position.
            _corotineExecutor.StartCoroutine(StartPathCoroutine(startPosition, new ExactPositionWaypointController(_pathfindingSystem, endPosition), onPathCalculated));
        }

        /// <summary>
        /// Resolves both ends to nodes and, unless they coincide, clears the old path and its
        /// weights before requesting a new one. The result is only stored in _calculatedPath, so
        /// StartPathCoroutine must install it.
        /// </summary>
        protected void StartPath(Vector3 startPosition, WaypointController destinationWaypoint, Action onPathCalculated, bool highPriority = false)
        {
            if (onPathCalculated == null)
                return;
            _highPriority = highPriority;
            var startNode = _pathfindingSystem.GetClosestNode(startPosition);
            var endNode = destinationWaypoint.GetNode();
            // Same node at both ends: no search is made, the current path is not cleared, the
            // callback fires at once and Destination keeps its old value.
            if (startNode == endNode)
            {
                SetPath(null, Destination);
                onPathCalculated();
                return;
            }

            Clear();

            _startNode = startNode;
            _pathfindingSystem.GetPathAsync(startNode, endNode, path =>
            {
                if (path == null)
                {
                    Debug.LogError($"Path from {startNode.WorldPosition} to {endNode.WorldPosition} not found");
                }
                _calculatedPath = path;
                onPathCalculated();
            }, highPriority);
            // Assigned after the request is made but before StartPath returns, so it is in place
            // even if the callback runs synchronously.
            Destination = endNode;

            // Only an exact-position destination keeps its precise point; any other waypoint ends
            // on the node's position.
            if (destinationWaypoint is ExactPositionWaypointController)
                FinalPosition = destinationWaypoint.GetPosition();
            else
                FinalPosition = endNode.WorldPosition;
        }


        /// <summary>
        /// Setting CurrentNode to null may first release the previous node's weight through the
        /// setter, and the loop then subtracts every remaining recorded amount. Destination,
        /// FinalPosition, _currentGraphNode and _highPriority are left as they are.
        /// </summary>
        public void Clear()
        {
            CurrentNode = null;
            _prevNode = null;
            _startNode = null;

            foreach (var node in _weightedNodes)
            {
                node.Key.Weight -= node.Value;
            }
            _weightedNodes.Clear();
            
            _currentWaypoint = null;
            _currentPath = null;
            _currentNodeIndex = -1;
            _segmentCalculating = false;
            _nextGraphPrecalculated = false;

            // Once a coroutine is stopped its pending result is dropped: the request's callback
            // may still fire, but PathSegmentFound or PathSegmentRecalculated no longer runs.
            if (_pathRecalculatonCoroutine != null)
                _corotineExecutor.StopCoroutine(_pathRecalculatonCoroutine);

            if (_segmentLoadingCoroutine != null)
                _corotineExecutor.StopCoroutine(_segmentLoadingCoroutine);
        }

        /// <summary>
        /// Called repeatedly by the mover; returns null once the last entry is reached or no path
        /// exists. While the next entry is an abstract node, the index does not advance and the
        /// same waypoint is returned until the expanded segment has been spliced in.
        /// </summary>
        public WaypointController GetNextWaypoint()
        {
            if (_currentPath == null || _currentNodeIndex >= _currentPath.Count - 1)
                return null;
            var nextNode = _currentPath[_currentNodeIndex + 1];
            if (nextNode == null)
                return null;
            if (!nextNode.IsGraph)
            {
                _currentNodeIndex++;
                CurrentNode = _currentPath[_currentNodeIndex];
                // Entering a different graph node's area lets lookahead run again for the next
                // abstract node.
                if (_currentGraphNode != CurrentNode.ParentNode)
                    _nextGraphPrecalculated = false;
                _currentGraphNode = CurrentNode.ParentNode;
                // Intermediate nodes are targeted at their own position; the last entry targets
                // FinalPosition.
                if (_currentNodeIndex < _currentPath.Count - 1)
                    _currentWaypoint = new ExactPositionWaypointController(_pathfindingSystem, CurrentNode);
                else if (_currentNodeIndex >= _currentPath.Count)
                    _currentWaypoint = null;
                else
                    _currentWaypoint = new ExactPositionWaypointController(_pathfindingSystem, FinalPosition);
            }
            else
            {
                // Only one expansion waits at a time; the segment runs from the current node
                // through the abstract node at index + 1.
                if (!_segmentCalculating)
                {
                    if (_segmentLoadingCoroutine != null)
                        _corotineExecutor.StopCoroutine(_segmentLoadingCoroutine);
                    _segmentLoadingCoroutine = _corotineExecutor.StartCoroutine(LoadSegmentCoroutine(_currentPath[_currentNodeIndex], nextNode, _currentNodeIndex+1));
                }
                // Before the first concrete step there is no waypoint yet, so the start node is
                // targeted.
                if (_currentWaypoint == null)
                    _currentWaypoint = new ExactPositionWaypointController(_pathfindingSystem, _startNode);
            }
            // Unity runs a newly started coroutine up to its first yield at once, so an expansion
            // started above has normally already set _segmentCalculating and skips this. Lookahead
            // comes first, and a local re-search is tried only when no abstract node lies within
            // the lookahead depth.
            if (!_segmentCalculating && !TryPrecalculate(_currentNodeIndex))
                TryRecalculate(_currentNodeIndex + 1);

            return _currentWaypoint;
        }

        /// <summary>
        /// High priority adds 100000 to the node and 1000 to each neighbour regardless of
        /// movingWeight; otherwise it adds movingWeight and its 20 percent share. Removal passes -1
        /// to the node and every neighbour, so their recorded amounts are dropped even if they were
        /// also added for other path nodes.
        /// </summary>
        private void SetNodeWeight(Node node, bool remove = false)
        {
            if (node == null || (_movingWeight == 0 && !_highPriority))
                return;
            SetNodeWeight(node, remove ? -1 : (_highPriority ? 100000 : _movingWeight));

            var neighboursWeight = _highPriority ? 1000 : _neighboursMovingWeight;
            foreach (var neigbour in node.Neighbours)
            {
                SetNodeWeight(neigbour, remove ? -1 : neighboursWeight);
            }
        }

        /// <summary>
        /// Keeps the largest amount asked for each node: a node holding 2 that is asked for 10
        /// gains 8 and records 10, while a later 2 changes nothing. A negative weight subtracts the
        /// recorded amount and forgets the node, and 0 on an unrecorded node does nothing.
        /// </summary>
        private void SetNodeWeight(Node node, int weight)
        {
            if (_weightedNodes.ContainsKey(node))
            {
                if (weight < 0)
                {
                    node.Weight -= _weightedNodes[node];
                    _weightedNodes.Remove(node);
                }
                else if (weight > _weightedNodes[node])
                {
                    node.Weight += (weight - _weightedNodes[node]);
                    _weightedNodes[node] = weight;
                }
            }
            else if (weight > 0)
            {
                node.Weight += weight;
                _weightedNodes[node] = weight;
            }

        }


        /// <summary>
        /// A null path changes nothing but Destination and the graph node. Otherwise any old path
        /// is cleared and the agent is placed at entry 0. With a nonzero movingWeight, each
        /// concrete entry is then weighted; abstract entries are skipped, and their concrete nodes
        /// are weighted when a segment is spliced in.
        /// </summary>
        private void SetPath(Path path, Node destinationNode)
        {
            if (path == null)
            {
                Destination = destinationNode;
                _currentGraphNode = null;
                return;
            }
            if (_currentPath != null)
                Clear();
            _currentPath = path;
            if (path.Count > 0)
            {
                _currentNodeIndex = 0;
                CurrentNode = path[_currentNodeIndex];
                _currentGraphNode = CurrentNode.ParentNode;
            }
            Destination = destinationNode;

            if (_movingWeight == 0)
                return;
            for (var i = 0; i < path.Count; i++)
            {
                if (!path[i].IsGraph)
                    SetNodeWeight(path[i]);
            }
        }

        /// <summary>
        /// The segment runs from fromNode's position through abstractNode toward the entry after
        /// it, or toward Destination when the abstract node is last. abstractNodeIndex is captured
        /// now and used after the wait to pick the entry to replace.
        /// </summary>
        private IEnumerator LoadSegmentCoroutine(Node fromNode, Node abstractNode, int abstractNodeIndex)
        {
            var nextNode = abstractNodeIndex + 1 < _currentPath.Count ? _currentPath[abstractNodeIndex + 1] : Destination;

            var pathCalculated = false;
            Node[] result = null;
            _segmentCalculating = true;
            _pathfindingSystem.GetSegmentAsync(fromNode.WorldPosition, abstractNode, nextNode, Destination,
                nodes =>
                {
                    pathCalculated = true;
                    result = nodes;
                }, _highPriority);

            while (!pathCalculated)
                yield return null;
            _segmentCalculating = false;
            PathSegmentFound(result, abstractNodeIndex);
        }

        /// <summary>
        /// An empty or null segment drops the whole path through Clear, so HasPath turns false and
        /// GetNextWaypoint returns null.
        /// </summary>
        private void PathSegmentFound(Node[] nodes, int abstractNodeIndex)
        {
            if (nodes == null || nodes.Length == 0)
            {
                Debug.LogError($"Path segment not found from {_currentPath[_currentNodeIndex].WorldPosition} to graph {_currentPath[abstractNodeIndex].WorldPosition} next:{(abstractNodeIndex == _currentPath.Count - 1 ? string.Empty : _currentPath[(abstractNodeIndex + 1)].WorldPosition.ToString())}");
                Clear();
                return;
            }
            // A segment that starts inside the graph node the agent is in lets lookahead run again
            // for the following abstract node.
            if (nodes[0].ParentNode == _currentGraphNode)
                _nextGraphPrecalculated = false;
            if (_movingWeight > 0)
            {
                for (var i = 0; i < nodes.Length; i++)
                {
                    if (!nodes[i].IsGraph)
                        SetNodeWeight(nodes[i]);
                }
            }
            if (_currentPath != null)
            {
                // The abstract entry is removed before the segment goes in at the same index.
                _currentPath.RemoveNodeAt(abstractNodeIndex);
                _currentPath.InsertSegment(abstractNodeIndex, nodes);
            }
            else
            {
                Debug.LogError($"_currentPath is null!");
            }
        }

        /// <summary>
        /// Looks from indexFrom through indexFrom + depth for the first abstract entry and expands
        /// it from the entry before it; with index 4 and depth 2 it checks entries 4, 5 and 6.
        /// Skipping index 0 also keeps i - 1 from going below 0.
        /// </summary>
        private bool TryPrecalculate(int indexFrom)
        {
            if (indexFrom == 0)
                return false;
            for (var i = indexFrom; i <= indexFrom + _precalculationDepth && i < _currentPath.Count; i++)
            {
                if (_currentPath[i].IsGraph)
                {
                    if (_segmentLoadingCoroutine != null)
                        _corotineExecutor.StopCoroutine(_segmentLoadingCoroutine);
                    _segmentLoadingCoroutine = _corotineExecutor.StartCoroutine(LoadSegmentCoroutine(_currentPath[i - 1], _currentPath[i], i));
                    _nextGraphPrecalculated = true;
                    return true;
                }
                        
            }
            return false;
        }

        /// <summary>
        /// Re-searches the concrete stretch from indexFrom up to the next abstract entry, only when
        /// the entry at indexFrom is concrete and inside the main camera's viewport (0 to 1 on both
        /// axes). Example: indexFrom 5 with the next abstract entry at 9 searches from entry 5 to
        /// entry 9 and passes 5 to 8 as the range to replace.
        /// </summary>
        private bool TryRecalculate(int indexFrom)
        {
            // Blocked while lookahead is already expanding the next abstract node, and for every
            // high-priority path.
            if (_nextGraphPrecalculated || _highPriority)
                return false;
            if (indexFrom <= 0 || indexFrom >= _currentPath.Count || _currentPath[indexFrom].IsGraph)
                return false;
            var nodeViewPortPosition = Camera.main.WorldToViewportPoint(_currentPath[indexFrom].WorldPosition);
            if (nodeViewPortPosition.x > 1f || nodeViewPortPosition.x < 0f || nodeViewPortPosition.y > 1f || nodeViewPortPosition.y < 0f)
                return false;
            for (var i = indexFrom; i < _currentPath.Count; i++)
            {
                if (_currentPath[i].IsGraph)
                {
                    // No re-search when the entry at indexFrom already lies inside that abstract
                    // node.
                    if (_currentPath[indexFrom].ParentNode == _currentPath[i])
                        return false;
                    if (_pathRecalculatonCoroutine != null)
                        _corotineExecutor.StopCoroutine(_pathRecalculatonCoroutine);
                    _pathRecalculatonCoroutine = _corotineExecutor.StartCoroutine(RecalculatePathCoroutine(indexFrom, i-1, i));
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Weight added to the entries being replaced is taken back first, along with their
        /// neighbours' weight, so only the new nodes carry it afterwards.
        /// </summary>
        private IEnumerator RecalculatePathCoroutine(int indexFrom, int indexTo, int nextAbstractNodeIndex)
        {
            var startNode = _currentPath[indexFrom];
            var endNode = _currentPath[nextAbstractNodeIndex];
            if (startNode == endNode)
                yield break;
            if (_movingWeight > 0)
            {
                for (var i = indexFrom; i <= indexTo && i < _currentPath.Count; i++)
                {
                    SetNodeWeight(_currentPath[i], true);
                }
            }
            var pathCalculated = false;
            Node[] result = null;
            _segmentCalculating = true;

            _pathfindingSystem.GetLocalPathSegmentAsync(startNode, endNode, nodes =>
            {
                pathCalculated = true;
                result = nodes;
            }, false);

            while (!pathCalculated)
                yield return null;
            _segmentCalculating = false;
            PathSegmentRecalculated(result, indexFrom, indexTo, nextAbstractNodeIndex);
        }

        /// <summary>
        /// Failure clears the whole path as in PathSegmentFound; success weights the new concrete
        /// nodes and hands them to InsertSegment with the indexFrom to indexTo range.
        /// </summary>
        private void PathSegmentRecalculated(Node[] nodes, int indexFrom, int indexTo, int abstractNodeIndex)
        {
            if (nodes == null || nodes.Length == 0)
            {
                Debug.LogError($"(Recalculation) Path segment not found from {_currentPath[_currentNodeIndex].WorldPosition} to graph {_currentPath[abstractNodeIndex].WorldPosition} next:{(abstractNodeIndex == _currentPath.Count - 1 ? string.Empty : _currentPath[(abstractNodeIndex + 1)].WorldPosition.ToString())}");
                Clear();
                return;
            }
            if (_movingWeight > 0)
            {
                for (var i = 0; i < nodes.Length; i++)
                {
                    if (!nodes[i].IsGraph)
                        SetNodeWeight(nodes[i]);
                }
            }

            _currentPath.InsertSegment(indexFrom, indexTo, nodes);
        }
    }
}
