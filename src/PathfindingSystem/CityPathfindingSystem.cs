using System;
using System.Collections.Generic;
using PathfindingSystem.Hierarchical;
using UnityEngine;

namespace PathfindingSystem {
    /// <summary>
    /// Класс, который позволяет получить путь
    /// </summary>
    public class CityPathfindingSystem {
        private HierarchicalGraph _hierarchicalGraph;

        private HierarhicalPathFinder _pathFinder;

        public CityPathfindingSystem(HierarchicalGraph cityGraph) {
            _hierarchicalGraph = cityGraph;
            _pathFinder = new HierarhicalPathFinder();
        }

        /// <summary>
        /// Получение обычного пути
        /// </summary>
        /// <param name="start">Нода начала пути</param>
        /// <param name="finish">Нода конца пути</param>
        /// <returns></returns>
        public Path GetPath(Node start, Node finish) {
            // The heuristic targets finish; the result may be null when no path exists or start
            // equals finish.
            Node[] pathNodes = _pathFinder.HierarchicalPathFind(_hierarchicalGraph, start, finish, new ManhattanDistanceHeuristic(finish));
            return new Path(start, finish, pathNodes);
        }

        /// <summary>
        /// Получение сегмента пути, начинающегося с произвольной позиции
        /// </summary>
        /// <param name="position">Стартовая позиция сегмента пути</param>
        /// <param name="abstractNode">Нода в абстрактном графе из которого хотим получить начался путь</param>
        /// <param name="nextNode">Конечная нода пути, из которого хотим начать сегмент</param>
        /// <param name="finish">Итоговое конечное положение пути</param>
        /// <returns></returns>
        public Node[] GetSegment(Vector3 position, Node abstractNode, Node nextNode, Node finish) {
            // finish is not used by the segment search.
            Node[] pathSegmentNodes = _pathFinder.FindPathSegment(_hierarchicalGraph, position, abstractNode, nextNode);
            return pathSegmentNodes;
        }

        /// <summary>
        /// Запрос на асинхронное получение обычного пути
        /// </summary>
        /// <param name="start">Нода начала пути</param>
        /// <param name="finish">Нода конца пути</param>
        /// <param name="pathCallback"> Ивент, в который передаётся результирующий путь </param>
        public void GetPathAsync(Node start, Node finish, Action<Path> pathCallback, bool highPriority = false) {
            // Without a callback there is nobody to deliver to, so no work is queued.
            if (pathCallback == null) {
                return;
            }

            // highPriority is not forwarded; the search always runs with false.
            _pathFinder.AsynchHierarchicalPathFind(_hierarchicalGraph, start, finish,
                new ManhattanDistanceHeuristic(finish), (Node[] path) => {
                    Path resultPath = null;
                    // A failed search reaches the callback as a null Path, not an empty one.
                    if (path != null) {
                        resultPath = new Path(start, finish, path);
                    }
                    // Runs on a thread-pool thread, so the callback must not touch Unity objects
                    // that require the main thread.
                    pathCallback(resultPath);
                }, false);
        }

        /// <summary>
        /// Запрос на асинхронное получение сегмента пути, начинающегося с произвольной позиции
        /// </summary>
        /// <param name="position">Стартовая позиция сегмента пути</param>
        /// <param name="abstractNode">Нода в абстрактном графе из которого хотим получить начался путь</param>
        /// <param name="nextNode">Конечная нода пути, из которого хотим начать сегмент</param>
        /// <param name="finish">Итоговое конечное положение пути</param>
        /// <param name="callback">Ивент, в который передаётся результирующий путь </param>
        public void GetSegmentAsync(Vector3 position, Node abstractNode, Node nextNode, Node finish, Action<Node[]> callback, bool highPriority = false) {
            if (callback == null) {
                return;
            }

            // highPriority and finish are not forwarded.
            _pathFinder.AsynchFindPathSegment(_hierarchicalGraph, position, abstractNode, nextNode, (Node[] path) => {
                callback(path);
            }, false);
        }

        /// <summary>
        /// Запрос на асинхронное получение следующего сегмента пути в границах абстрактной ноды
        /// </summary>
        /// <param name="startNode">Стартовая точка пути</param>
        /// <param name="nextAbstractNode">Конечная точка пути</param>
        /// <param name="callback">Ивент, в который передаётся результирующий путь </param>
        public void GetLocalPathSegmentAsync(Node startNode, Node nextAbstractNode, Action<Node[]> callback, bool highPriority = false) {
            if (callback == null) {
                return;
            }

            // highPriority is not forwarded.
            _pathFinder.AsynchFindLocalPathSegment(_hierarchicalGraph, startNode, nextAbstractNode, (Node[] path) => {
                callback(path);
            }, false);
        }

        /// <summary>
        /// Получить ближайшую к позиции ноду
        /// </summary>
        /// <param name="position">Позиция поиска</param>
        /// <returns></returns>
        public Node GetClosestNode(Vector3 position) {
            return _hierarchicalGraph.GetClosestNode(position);
        }

        public IEnumerable<Node> GetNodesGetNodesInRadius(Vector3 center, float radius) {
            return _hierarchicalGraph.GetNodesInRadius(center, radius);
        }
    }
}
