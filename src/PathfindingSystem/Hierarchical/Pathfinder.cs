/*
 * Finds a lowest-cost node path with A*. Each expanded record is closed, its connections are
 * scored and pushed on a min-priority queue, and the cheapest queued record is expanded next,
 * until the end node comes off the queue. Records live in three collections (open map, open queue,
 * closed list) that every search clears first, so one instance must not run two searches at once.
 * Step cost is the connection cost plus the target node's TotalWeight unless weights are ignored,
 * and the path is rebuilt by following ParentNode through the closed list.
 */
using System.Collections.Generic;
using System.Linq;
using PathfindingSystem.DataStuctures;
using UnityEngine;

namespace PathfindingSystem.Hierarchical
{
    //This is class for Astar Pathfinding Algorithm
    public class Pathfinder
    {
        /// <summary>
        /// One search entry per node; ParentNode is the node it was reached from, looked up in the
        /// closed list when the path is rebuilt.
        /// </summary>
        private class NodeRecord
        {
            public Node Node;
            public Node ParentNode;
            public int CostSoFar;
            /// <summary>
            /// Cost so far plus the heuristic estimate; the queue orders by it.
            /// </summary>
            public int EstimatedTotalCost;
        }

        private bool _ignoreWeights;
        /// <summary>
        /// Expanded records; the ParentNode of every queued record is in here, which the path
        /// rebuild relies on.
        /// </summary>
        private Dictionary<Node, NodeRecord> _closedList = new Dictionary<Node, NodeRecord>();
        /// <summary>
        /// Latest record per open node, used to compare a newly found cost with the queued one.
        /// </summary>
        private Dictionary<Node, NodeRecord> _openListNodeMap = new Dictionary<Node, NodeRecord>();
        /// <summary>
        /// Min-queue keyed by EstimatedTotalCost. An improved record is queued again, so stale
        /// entries of it can still be dequeued later.
        /// </summary>
        private PriorityQueue<NodeRecord> _openListQueue = new PriorityQueue<NodeRecord>(10, QueueType.Min);

        public Node[] PathfindAstar(ISimpleGraph graph, Node start, Node end, IHeuristic heuristic, bool ignoreWeights = false)
        {
            return PathfindAstar(graph, start, end, heuristic, out _, ignoreWeights);
        }

        /// <summary>
        /// Returns an empty array and pathLength int.MaxValue when graph is null, the start has no
        /// connections, or the queue runs dry. On success pathLength is the end record's CostSoFar,
        /// weights included.
        /// </summary>
        public Node[] PathfindAstar(ISimpleGraph graph, Node start, Node end, IHeuristic heuristic, out int pathLength, bool ignoreWeights = false)
        {
            _ignoreWeights = ignoreWeights;

            var startRecord = new NodeRecord
            {
                Node = start,
                ParentNode = null,
                CostSoFar = 0,
                EstimatedTotalCost = heuristic.Estimate(start)
            };

            _openListQueue.Clear();
            _openListNodeMap.Clear();
            AddToOpenList(startRecord);

            _closedList.Clear();
            var currentRecord = startRecord;
            var done = false;
            var stop = false;
            var iterations = 0;

            do
            {
                if (graph == null)
                {
                    Debug.LogError($"Graph == null");
                    currentRecord = null;
                    stop = true;
                    done = false;
                    break;
                }

                var currentNodeChildrenConnections = graph.GetConnections(currentRecord.Node);
                iterations++;
                var count = currentNodeChildrenConnections.Count();

                // A start with no connections ends the whole search as a failure. Any other dead
                // end is closed below, and the search goes on with the open nodes.
                if (count == 0 && currentRecord.ParentNode == null)
                {
                    Debug.LogError($"currentNodeChildrenConnections is empty");
                    currentRecord = null;
                    stop = true;
                    done = false;
                    break;
                }

                // A record dequeued again after it was closed (a stale queue entry) is not closed
                // twice, but its connections are scanned again; closed targets are ignored there.
                if (!_closedList.ContainsKey(currentRecord.Node))
                {
                    AddToClosedList(currentRecord);
                    RemoveFromOpenList(currentRecord);
                }

                if (currentNodeChildrenConnections.Any())
                {
                    foreach (var connection in currentNodeChildrenConnections)
                        AddToOpenList(currentRecord, connection, heuristic);

                    // The end is detected when it is dequeued, not when it is first reached, so a
                    // cheaper route found meanwhile wins.
                    var nearestRecord = FindNearestOpenNodeRecord();
                    if (nearestRecord != null)
                    {
                        currentRecord = nearestRecord;
                        if (currentRecord.Node == end)
                        {
                            //  Return the node
                            stop = true;
                            done = true;
                        }
                    }
                    else
                    {
                        // With the queue empty the open map is empty too, so every child is
                        // closed; stepping back to the parent adds nothing new, and the search
                        // climbs to the start and then fails.
                        currentRecord = currentRecord.ParentNode != null ? _closedList[currentRecord.ParentNode] : null;
                        if (currentRecord == null)
                        {
                            stop = true;
                            done = false;
                        }
                    }
                }
                else
                {
                    // A dead end other than the start steps back the same way: the parent is
                    // expanded again, which queues nothing new and pulls the next cheapest open
                    // record.
                    currentRecord = currentRecord.ParentNode != null ? _closedList[currentRecord.ParentNode] : null;
                    if (currentRecord == null)
                    {
                        stop = true;
                        done = false;
                    }
                }
            } while (!stop);

            var arrayList = new List<Node>();
            pathLength = int.MaxValue;

            // Walking ParentNode back inserts each node at the front, so the array runs from start
            // to end.
            if (done && currentRecord != null)
            {
                pathLength = currentRecord.CostSoFar;
                while (currentRecord != null)
                {
                    arrayList.Insert(0, currentRecord.Node);
                    if (currentRecord.ParentNode == null) currentRecord = null;
                    else currentRecord = _closedList[currentRecord.ParentNode];
                }
            }

            var path = arrayList.ToArray();

            return path;
        }

        private void AddToOpenList(NodeRecord currentRecord, Connection connection, IHeuristic heuristic)
        {
            if (!_closedList.ContainsKey(connection.ToNode))
            {
                // Example: CostSoFar 10, connection Cost 3 and target TotalWeight 5 give 18, or 13
                // with ignoreWeights.
                var costSoFar = currentRecord.CostSoFar + connection.Cost;
                if (!_ignoreWeights)
                    costSoFar += connection.ToNode.TotalWeight;

                NodeRecord record;
                if (_openListNodeMap.TryGetValue(connection.ToNode, out record))
                {
                    // A cheaper route updates the parent and cost and queues the record again.
                    if (record.CostSoFar > costSoFar)
                    {
                        record.ParentNode = connection.FromNode;
                        record.CostSoFar = costSoFar;
                        record.EstimatedTotalCost = costSoFar + heuristic.Estimate(connection.ToNode);
                        AddToOpenList(record);
                    }
                }
                else
                {
                    AddToOpenList(new NodeRecord
                    {
                        Node = connection.ToNode,
                        ParentNode = connection.FromNode,
                        EstimatedTotalCost = costSoFar + heuristic.Estimate(connection.ToNode),
                        CostSoFar = costSoFar
                    });
                }
            }
        }

        /// <summary>
        /// Enqueues without removing older entries of the same record, and points the open map at
        /// this record.
        /// </summary>
        private void AddToOpenList(NodeRecord record)
        {
            _openListQueue.Enqueue(record, record.EstimatedTotalCost);
            _openListNodeMap[record.Node] = record;
        }

        /// <summary>
        /// Only the map entry goes; the record's queue entries stay and come off later as stale
        /// records.
        /// </summary>
        private void RemoveFromOpenList(NodeRecord record)
        {
            _openListNodeMap.Remove(record.Node);
        }

        private void AddToClosedList(NodeRecord record)
        {
            _closedList[record.Node] = record;
        }

        /// <summary>
        /// Returns null when the queue is empty.
        /// </summary>
        private NodeRecord FindNearestOpenNodeRecord()
        {
            NodeRecord record = null;

            if (_openListQueue.count > 0)
                record = _openListQueue.Dequeue();

            return record;
        }
    }
}
