/*
 * Finds routes through a layered graph in which a node with IsGraph set owns an InnerGraph of
 * child nodes, and each child points back up through ParentNode. HierarchicalPathFind lifts both
 * ends to a level where they share a parent, runs A* there, then walks back down, at each level
 * replacing only the first coarse node with a local A* path to the best-scoring portal.
 * FindPathSegment and FindLocalPath plan one hop inside a single abstract node. Each Asynch method
 * boxes its arguments, queues the matching Do method on the thread pool, and that worker calls the
 * callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PathfindingSystem.Hierarchical;
using UnityEngine;
using System.Threading;

namespace PathfindingSystem.Hierarchical {
    public class HierarhicalPathFinder {
        public delegate void PathFoundEventHandler(Node[] path);

        public HierarhicalPathFinder() {
        }

        /// <summary>
        /// The result mixes levels: only its head is refined down to start's level, and later
        /// entries stay as coarse as the common level. Example: start is a leaf in cell C1 of
        /// region R1, end a leaf in a cell of sibling region R2. A* over the regions gives [R1,
        /// ..., R2]. The first pass swaps R1 for [C1, ..., Cp] inside R1, and the second swaps C1
        /// for [start, ..., leaf portal], giving [start, ..., Cp, ..., R2].
        /// </summary>
        public Node[] HierarchicalPathFind(HierarchicalGraph graph, Node start, Node end, IHeuristic heuristic, bool highPriority = false) {
            Pathfinder pathfinder = new Pathfinder();
            var nodes = new List<Node>();

            // This is a reference comparison, so a route from a node to itself yields null rather
            // than a one-node path.
            if (start == end) {
                return null;
            }

            Node startNode = start;
            Node endNode = end;

            //Получение списка нешек, которые расположены на одном и том же абстрактном графе
            ISimpleGraph commonGraph = GetNodesAtCommonGraph(ref startNode, ref endNode);

            //Нахождение пути с помощью А* алгоритма в усреднённом графе
            Node[] commonGraphPath = pathfinder.PathfindAstar(commonGraph, startNode, endNode, heuristic, false);
            // nodes accumulates the answer, while commonGraphPath is reused below for each level's
            // local path; that path's first two entries select the next portal pair.
            nodes.AddRange(commonGraphPath);

            //Пути не существиует если не нашлось пути в общем графе или две ноды принадлежат одному и тому же графу
            if ((startNode == endNode && startNode.IsGraph) || commonGraphPath.Length < 2) {
                return null;
            }

            //Если мы некоетрый уровень вложенности, то нам не нужно строить путь с более глобального уровня
            if (startNode == start) {
                // Neither lifting step moved startNode, so start is already on the level A* just
                // searched and needs no refinement.
                return commonGraphPath;
            }

            //Для всех более нижинего уровней, мы рекурентно, начиная с общего пути, 
            //строим путь с помощью локальных порталов к более нижнему уровню. 
            //На данном моменте localStart - это чиная нода, 
            //для которого локально вложенного графа был найден глобальный путь 
            Node localStart = start;
            // Runs one pass per level and stops once the head of the path is a non-graph node.
            while (startNode.IsGraph) {
                // Climbing from start until the parent is the current startNode finds the child of
                // startNode that contains start.
                localStart = start;
                //Получение последней ноды длы которой мы не строили внутренний путь 
                while (localStart.ParentNode != startNode) {
                    localStart = localStart.ParentNode;
                }

                //Получения все порталов из одного графа в другой
                Portal[] portals = graph.GetPortals(commonGraphPath[1].InnerGraph, commonGraphPath[0].InnerGraph);

                //Из порталов нахродится тот, который ближайший к стартовой точке пути
                Portal startPortal = GetClosestPortalNode(portals, start.WorldPosition);
                // No portal links the first two graphs on the path, so the head cannot be refined
                // and the whole request fails.
                if (startPortal == null) {
                    return null;
                }

                // highPriority also goes to PathfindAstar; both heuristics aim at the portal's
                // FromNode.
                IHeuristic portalHeuristic = highPriority ?
                                             (IHeuristic)new ManhattanDistanceHeuristic(startPortal.FromNode) : 
                                             (IHeuristic)new ManhattanDistanceWeightsHeuristic(startPortal.FromNode);

                // строется путь от локальной стартовой точки пути до порала
                commonGraphPath = pathfinder.PathfindAstar(startNode.InnerGraph, localStart, startPortal.FromNode, portalHeuristic, highPriority);
                // Index 0 is the coarse node just refined, and the local path, which begins at
                // localStart, takes its place; the next pass refines that path.
                nodes.RemoveAt(0);
                nodes.InsertRange(0, commonGraphPath);
                startNode = localStart;
            }

            Node[] pathArray = nodes.ToArray();
            return pathArray;
        }

        /// <summary>
        /// Runs A* in abstractNode.InnerGraph from the child nearest position. A graph nextNode is
        /// replaced by the FromNode of the best-scoring portal between the two inner graphs, while
        /// a non-graph nextNode is used as the goal directly.
        /// </summary>
        public Node[] FindPathSegment(HierarchicalGraph graph, Vector3 position, Node abstractNode, Node nextNode, bool highPriority = false) {
            Pathfinder pathfinder = new Pathfinder();
            
            //Пути в пределах графа быть не может
            if (!abstractNode.IsGraph) {
                return null;
            }

            //Определяется точка наиболее близкая к стартовой позиции пути
            Node startNode = abstractNode.InnerGraph.GetClosestNode(position);
            if (nextNode.IsGraph) {
                Portal[] portals = graph.GetPortals(nextNode.InnerGraph, abstractNode.InnerGraph);
                // Fails early with a log, since the portal lookup below would otherwise yield
                // null.
                if (portals.Length == 0) {
                    Debug.LogError("No portals from " + abstractNode.WorldPosition + " to " + nextNode.WorldPosition);
                    return null;
                }
                // The portal is scored from startNode, the snapped start, not from the raw
                // position.
                nextNode = GetClosestPortalNode(portals, startNode.WorldPosition).FromNode;
            }

            IHeuristic heuristic = highPriority ?
                                   (IHeuristic)new ManhattanDistanceHeuristic(nextNode) : 
                                   (IHeuristic)new ManhattanDistanceWeightsHeuristic(nextNode);

            //Строется путь до следующей ноды
            Node[] pathSegmentNodes = pathfinder.PathfindAstar(abstractNode.InnerGraph, startNode, nextNode, heuristic, highPriority);
            return pathSegmentNodes;
        }

        /// <summary>
        /// Plans one hop from a leaf through its parent's inner graph to the portal toward
        /// nextAbstractNode. Unlike FindPathSegment, a null or empty portal array yields null
        /// without a log.
        /// </summary>
        public Node[] FindLocalPath(HierarchicalGraph graph, Node startNode, Node nextAbstractNode, bool highPriority = false) {
            Pathfinder pathfinder = new Pathfinder();

            // The search runs in the start's parent graph, so a graph start, a parentless start or
            // a non-graph target is rejected.
            if (!nextAbstractNode.IsGraph || startNode.IsGraph || startNode.ParentNode == null) {
                return null;
            }

            Portal[] portals = graph.GetPortals(nextAbstractNode.InnerGraph, startNode.ParentNode.InnerGraph);
            if (portals == null || portals.Length == 0) {
                return null;
            }
            Node nextNode = GetClosestPortalNode(portals, startNode.WorldPosition).FromNode;

            IHeuristic heuristic = highPriority ?
                                   (IHeuristic)new ManhattanDistanceHeuristic(nextNode) : 
                                   (IHeuristic)new ManhattanDistanceWeightsHeuristic(nextNode);

            Node[] pathSegmentNodes = pathfinder.PathfindAstar(startNode.ParentNode.InnerGraph, startNode, nextNode, heuristic, highPriority);
            return pathSegmentNodes;
        }

        /// <summary>
        /// Метод, получающий слой, на котором лежат ноды startNode и endNode.
        /// Входные ноды могут находиться на различных уровнях с потенциально разными размерами графов
        /// Для этого, ноды spanNode и endNode поднимаются да общего уровня.
        /// Входные ноды startNode и endNode в процессе выполнения метода меняются, для того что
        /// бы быть на одном и том же уровне
        /// </summary>
        /// <param name="startNode"></param>
        /// <param name="endNode"></param>
        /// <returns></returns>
        private static ISimpleGraph GetNodesAtCommonGraph(ref Node startNode, ref Node endNode) {
            //Если нода находится на последнем уровне - то у неё НЕТ детей.
            //Если она находится на каком-то уровне, то у неё ЕСТЬ дети
            //Все ноды, принадлежат какому-то уровню
            
            bool isCommonParentNode = startNode.ParentNode == endNode.ParentNode;
            // With a shared parent, for example two leaves in one cell, the ref arguments are left
            // untouched and that parent's graph is used.
            if (isCommonParentNode) {
                return startNode.ParentNode.InnerGraph;
            }

            // A leaf is first lifted to the node that contains it; a node that is already a graph
            // stays put.
            if (!startNode.IsGraph) {
                startNode = startNode.ParentNode;
            }
            if (!endNode.IsGraph) {
                endNode = endNode.ParentNode;
            }

            isCommonParentNode = startNode.ParentNode == endNode.ParentNode;
            // Both sides climb one level per pass, and each holds still once its ParentNode is
            // null. The loop ends when the parents match, at the latest when both sides are
            // parentless.
            while (!isCommonParentNode) {
                if (startNode.ParentNode != null) {
                    startNode = startNode.ParentNode;
                }
                if (endNode.ParentNode != null) {
                    endNode = endNode.ParentNode;
                }
                isCommonParentNode = startNode.ParentNode == endNode.ParentNode;
            }

            // Two parentless nodes have no containing graph, so null is returned.
            return startNode.ParentNode == null ? (ISimpleGraph)null : (ISimpleGraph)startNode.ParentNode.InnerGraph;
        }

        /// <summary>
        /// Метод, который из набора порталов выбирает тот,который ращоколается ближе всего к заданной точке
        /// </summary>
        /// <param name="portals">Набор порталов</param>
        /// <param name="position">Позиция, к которой ищется ближайший портал</param>
        /// <returns></returns>
        private static Portal GetClosestPortalNode(Portal[] portals, Vector3 position) {
            Portal closestPortal = null;
            float minSqrDist = float.MaxValue;
            foreach (var portal in portals) {
                //Дистанция портала учитывает его стоймость прохождения, 
                //что бы заведоме неоптимальные по стоймости порталы на дистанции отбрасываить
                float sqrDist = (portal.FromNode.WorldPosition - position).sqrMagnitude + portal.FromNode.TotalWeight;
                // The strict comparison keeps the earliest portal on ties, and an empty array
                // returns null. Example: portal A at 3 units with TotalWeight 10 scores 9 + 10 =
                // 19, and B at 4 units with weight 0 scores 16, so B wins.
                if (minSqrDist > sqrDist) {
                    closestPortal = portal;
                    minSqrDist = sqrDist;
                }
            }
            return closestPortal;
        }

        /// <summary>
        /// A null callback throws on the calling thread. The search and the callback then run on a
        /// thread-pool worker.
        /// </summary>
        public void AsynchHierarchicalPathFind(HierarchicalGraph graph, Node startNode, Node destinationNode,
                                               IHeuristic heuristic, PathFoundEventHandler pathFoundEventDelegate, bool highPriority = false) {
            if (pathFoundEventDelegate == null) {
                throw new ArgumentNullException();
            }

            AsynchFindPathParams asynchFindPathParams = new AsynchFindPathParams() {
                PathFoundEventDelegate = pathFoundEventDelegate,
                Graph = graph,
                StartNode = startNode,
                DestinationNode = destinationNode,
                Heuristic = heuristic,
                HighPriority = highPriority
            };

            // QueueUserWorkItem gets no state of its own; ThreadPoolTask carries the parameters
            // and the worker method.
            var threadPoolTask = new ThreadPoolTask(asynchFindPathParams, DoAsyncHierarchicalFindPath);
            ThreadPool.QueueUserWorkItem(threadPoolTask.ThreadPoolCallback);
        }

        public void AsynchFindPathSegment(HierarchicalGraph graph, Vector3 position, Node abstractNode,
                                          Node nextNode, PathFoundEventHandler pathFoundEventDelegate, bool highPriority = false) {
            if (pathFoundEventDelegate == null) {
                throw new ArgumentNullException();
            }

            AsynchSegmentFindPathParams asynchSegmentFindPathParams = new AsynchSegmentFindPathParams() { 
                PathFoundEventDelegate = pathFoundEventDelegate,
                Graph = graph,
                Position = position,
                AbstractNode = abstractNode,
                NextNode = nextNode,
                HighPriority = highPriority
            };

            var threadPoolTask = new ThreadPoolTask(asynchSegmentFindPathParams, DoAsyncFindPathSegment);
            ThreadPool.QueueUserWorkItem(threadPoolTask.ThreadPoolCallback);
        }

        public void AsynchFindLocalPathSegment(HierarchicalGraph graph, Node startNode, Node nextAbstractNode, PathFoundEventHandler pathFoundEventDelegate, bool highPriority = false) {
            if (pathFoundEventDelegate == null) {
                throw new ArgumentNullException();
            }

            AsynchLocalFindPathParams asynchSegmentFindPathParams = new AsynchLocalFindPathParams()
            {
                PathFoundEventDelegate = pathFoundEventDelegate,
                Graph = graph,
                StartNode = startNode,
                NextNode = nextAbstractNode,
                HighPriority = highPriority
            };

            var threadPoolTask = new ThreadPoolTask(asynchSegmentFindPathParams, DoAsyncFindLocalPathSegment);
            ThreadPool.QueueUserWorkItem(threadPoolTask.ThreadPoolCallback);
        }

        /// <summary>
        /// Exceptions from the search are logged and swallowed, so the callback runs once with the
        /// path or null; an exception from the callback itself is not caught.
        /// </summary>
        private void DoAsyncHierarchicalFindPath(object param) {
            AsynchFindPathParams findPathParams = (AsynchFindPathParams)param;
            Node[] pathNodes = null;
            try {
                pathNodes = HierarchicalPathFind(findPathParams.Graph, findPathParams.StartNode,
                                                 findPathParams.DestinationNode, findPathParams.Heuristic, findPathParams.HighPriority);
                if (pathNodes == null) {
                    Debug.LogError("Path not found: " + findPathParams.StartNode.WorldPosition + 
                                   " to " + findPathParams.DestinationNode.WorldPosition);
                }
            } catch (Exception ex) {
                Debug.LogError(ex);
            }

            findPathParams.PathFoundEventDelegate(pathNodes);
        }

        private void DoAsyncFindPathSegment(object param) {
            AsynchSegmentFindPathParams findSegmentParams = (AsynchSegmentFindPathParams)param;
            Node[] pathNodes = null;
            try {
                pathNodes = FindPathSegment(findSegmentParams.Graph, findSegmentParams.Position, 
                                            findSegmentParams.AbstractNode, findSegmentParams.NextNode, findSegmentParams.HighPriority);
                if (pathNodes == null) {
                    Debug.LogError("Path not found: from " + findSegmentParams.Position + " in (abstract) " + 
                                   findSegmentParams.AbstractNode.WorldPosition + " to (abstract) " + findSegmentParams.NextNode.WorldPosition);
                }
            } catch (Exception ex) {
                Debug.LogError(ex);
            }

            findSegmentParams.PathFoundEventDelegate(pathNodes);
        }

        private void DoAsyncFindLocalPathSegment(object param) {
            AsynchLocalFindPathParams findSegmentParams = (AsynchLocalFindPathParams)param;
            Node[] pathNodes = null;
            try {
                pathNodes = FindLocalPath(findSegmentParams.Graph, findSegmentParams.StartNode, findSegmentParams.NextNode, findSegmentParams.HighPriority);
                if (pathNodes == null)
                {
                    Debug.LogError("Path not found: from " + findSegmentParams.StartNode.WorldPosition + " to " + findSegmentParams.NextNode.WorldPosition);
                }
            } catch (Exception ex) {
                Debug.LogError(ex);
            }

            findSegmentParams.PathFoundEventDelegate(pathNodes);
        }

        /// <summary>
        /// Binds a parameter object to a worker method to fit the WaitCallback shape, and ignores
        /// threadContext.
        /// </summary>
        private class ThreadPoolTask {
            public delegate void ThreadPoolTaskDelegate(object param);
            private object _param;
            private ThreadPoolTaskDelegate _threadPoolTask;

            public ThreadPoolTask(object param, ThreadPoolTaskDelegate threadPoolTask) {
                _param = param;
                _threadPoolTask = threadPoolTask;
            }

            public void ThreadPoolCallback(object threadContext) {
                _threadPoolTask(_param);
            }
        }

        /// <summary>
        /// These structs are boxed when passed to ThreadPoolTask, so each worker reads the copy
        /// taken at enqueue time.
        /// </summary>
        private struct AsynchFindPathParams {
            public PathFoundEventHandler PathFoundEventDelegate;
            public HierarchicalGraph Graph;
            public Node StartNode;
            public Node DestinationNode;
            public IHeuristic Heuristic;
            public bool HighPriority;
        }
        private struct AsynchLocalFindPathParams {
            public PathFoundEventHandler PathFoundEventDelegate;
            public HierarchicalGraph Graph;
            public Node StartNode;
            public Node NextNode;
            public bool HighPriority;
        }
        private struct AsynchSegmentFindPathParams {
            public PathFoundEventHandler PathFoundEventDelegate;
            public HierarchicalGraph Graph;
            public Vector3 Position;
            public Node AbstractNode;
            public Node NextNode;
            public bool HighPriority;
        }
    }
}
