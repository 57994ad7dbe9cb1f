/*
 * Loads a batch of resources in dependency order, with at most kMaxLoadingCount loaders running at
 * once. Start turns the ResourceData list into a graph of LoadingNodes, logs any dependency loop,
 * and orders the nodes so that dependencies come first. Each node then moves from the to-load list
 * into the loading list and ends in the success or failure list. The caller must poll Update until
 * it returns true, because loaders are only checked and new ones started there; Dispose, or the
 * next Start, disposes every loader created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data.Model;
using UnityEngine;

namespace Core.Data
{
    /// <summary>
    ///     本类不线程安全。IsDone（）必须在协同线程中调用
    /// </summary>
    public class ResourceLoadingContorller : IDisposable
    {
        public const int kMaxLoadingCount = 10;

        #region LoadingNode

        private class LoadingNode
        {
            public LoadingNode(ResourceData data)
            {
                IsLoaded = false;
                Dependencies = new List<LoadingNode>();
                Data = data;
            }

            public bool isDepsLoaded
            {
                // True when every dependency has loaded; a node with no dependencies is always
                // ready.
                get { return Dependencies.TrueForAll(i => i.IsLoaded); }
            }

            #region Property

            public ResourceData Data { get; set; }

            public bool IsLoaded;

            public bool IsFailed;

            public List<LoadingNode> Dependencies;

            /// <summary>
            /// Scratch counter used by the graph walks for loop search and ordering.
            /// </summary>
            public int Visitors;
            #endregion

            public ResourceLoaderBase Loader;
        }

        #endregion

        #region Members

        private readonly List<LoadingNode> _toLoadQueue = new List<LoadingNode>();

        private readonly List<LoadingNode> _loadingQueue = new List<LoadingNode>();

        private readonly List<LoadingNode> _failureQueue = new List<LoadingNode>();

        private readonly List<LoadingNode> _successQueue = new List<LoadingNode>();

        /// <summary>
        /// Set while Update runs, so a nested call returns false at once instead of moving nodes
        /// twice.
        /// </summary>
        private bool _lock;

        private bool _running;

        #endregion

        public List<Resource> _resources;


        #region IDisposable Members

        #region Properties

        public IEnumerable<Resource> LoadedResources
        {
            get { return _successQueue.Select(node => node.Loader.TheResource); }
        }

        public IEnumerable<ResourceLoaderBase> FailureQueue
        {
            get { return _failureQueue.Select(node => node.Loader); }
        }

        public int FailureCount
        {
            get { return _failureQueue.Count; }
        }

        public float Progress
        {
            get
            {
                // Example: 4 nodes, 1 loaded and 2 loading at 0.5 and 0.25, give (1 + 0.75) / 4 =
                // 0.4375; failed nodes count toward the total but add no progress.
                var total = (int) (_toLoadQueue.Count + _loadingQueue.Count + _failureQueue.Count + _successQueue.Count);
                var loadingProgress = 0.0f;
                _loadingQueue.ForEach(i => loadingProgress += i.Loader.Progress);
                var progress = (_successQueue.Count + loadingProgress)/total;
                return progress;
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            ClearState();
        }

        #region Methods

        #region Public

        public void Start(IEnumerable<ResourceData> toLoad)
        {
            if (_running)
            {
                throw new InvalidOperationException("Loading has not been finished yet!");
            }

            ClearState();

            _running = true;

            _toLoadQueue.AddRange(ToLoadingGraph(toLoad));

            UpdateState();
        }

        public bool Update()
        {
            var finished = false;

            if (_lock)
            {
                return finished;
            }

            _lock = true;

            //检查正在加载的资源是否已经成功加载或者加载至失败
            foreach (var node in _loadingQueue.ToArray())
            {
                // Loaders still in progress stay where they are; the loop walks a copy, so
                // removing finished nodes from _loadingQueue is allowed.
                if (!node.Loader.IsDone())
                {
                    continue;
                }

                // A done loader with no resource counts as failed; the IsLoaded and IsFailed flags
                // let waiting dependents see the outcome.
                if (node.Loader.TheResource != null)
                {
                    _loadingQueue.Remove(node);
                    _successQueue.Add(node);

                    node.IsLoaded = true;
                }
                else
                {
                    _loadingQueue.Remove(node);
                    _failureQueue.Add(node);

                    node.IsFailed = true;
                }
            }

            //更新状态
            UpdateState();

            // Checked after UpdateState, so it is true only when nothing is loading and no further
            // node could be started.
            finished = _loadingQueue.Count == 0;
            if (finished && _running)
            {
                // Stop runs once; later Update calls still report true but skip it because
                // _running is false.
                Stop();
            }

            _lock = false;

            return finished;
        }

        public void Stop()
        {
            if (!_running)
            {
                throw new InvalidOperationException("Loading has been already finished!");
            }

            _running = false;
        }

        #endregion

        #region Private

        private void UpdateState()
        {
            // Marks nodes whose direct dependency failed; because the list is in dependency order,
            // a failure reaches indirect dependents in the same pass. The loop walks a copy
            // because nodes are removed from _toLoadQueue.
            var toLoad = _toLoadQueue.ToList();
            for (var i = 0; i < toLoad.Count; i++)
            {
                var node = toLoad[i];
                var deps = node.Dependencies;
                for (var j = 0; j < deps.Count; j++)
                {
                    var dep = deps[j];
                    if (!dep.IsFailed)
                    {
                        continue;
                    }

                    node.IsFailed = true;
                    _toLoadQueue.Remove(node);
                    _failureQueue.Add(node);
                    break;
                }
            }

            while (_loadingQueue.Count < kMaxLoadingCount && _toLoadQueue.Count > 0)
            {
                // Takes the first node in list order whose dependencies have all loaded.
                var willLoad = GetFirstReady();
                if (willLoad == null)
                {
                    // Nothing is ready until running loads finish, so the remaining slots stay
                    // free until a later Update.
                    return;
                }

                var loader = CreateLoader(willLoad.Data);
                willLoad.Loader = loader;

                _toLoadQueue.Remove(willLoad);
                _loadingQueue.Add(willLoad);
            }
        }

        private void ClearState()
        {
            foreach (var node in _loadingQueue)
            {
                node.Loader.Dispose();
            }

            foreach (var node in _failureQueue)
            {
                // A node that failed through a dependency never received a loader.
                if (node.Loader == null)
                {
                    continue;
                }

                node.Loader.Dispose();
            }

            foreach (var node in _successQueue)
            {
                node.Loader.Dispose();
            }

            _loadingQueue.Clear();
            _failureQueue.Clear();
            _successQueue.Clear();
            _toLoadQueue.Clear();
        }

        private LoadingNode GetFirstReady()
        {
            foreach (var loadingNode in _toLoadQueue)
            {
                if (loadingNode.isDepsLoaded)
                {
                    return loadingNode;
                }
            }
            return null;
        }

        private ResourceLoaderBase CreateLoader(ResourceData data)
        {
            var path = data.Value;
            // Debug.Break pauses play mode in the editor when the key or path is empty; execution
            // still continues below.
            if (string.IsNullOrEmpty(data.Key))
            {
                Debug.Break();
            }
            if (string.IsNullOrEmpty(path))
            {
                Debug.Break();
            }

            // The loader is chosen by the case-sensitive ending of the path: "ui/main.bundle" gets
            // AssetBundleLoader, .txt/.json/.csv get the text loader, .mp3/.wav get the audio
            // loader, and anything else gets UResourceLoader.
            if (path.EndsWith(".bundle"))
            {
                return new AssetBundleLoader(data);
            }
            if (
                path.EndsWith(".txt")
                || path.EndsWith(".json")
                || path.EndsWith(".csv"))
            {
                return new TextAssetLoader(data);
            }

            if (
                path.EndsWith(".mp3")
                || path.EndsWith(".wav"))
            {
                return new AudioAssetLoader(data);
            }
            return new UResourceLoader(data);
        }

        #endregion

        #region Graph

        private static List<LoadingNode> ToLoadingGraph(IEnumerable<ResourceData> resources)
        {
            // Nodes are created in input order, so graph[i] pairs with ress[i].
            var ress = resources.ToList();
            var graph = new List<LoadingNode>(ress.Count);
            for (var i = 0; i < ress.Count; i++)
            {
                graph.Add(new LoadingNode(ress[i]));
            }
            for (var i = 0; i < graph.Count; i++)
            {
                var res = ress[i];
                var deps = res.Deps;
                for (var j = 0; j < deps.Count; j++)
                {
                    var depKey = deps[j];
                    // Each Deps entry must equal the Key of an entry in the same batch, and the
                    // first match is used; an unmatched key gives index -1 and the indexer throws.
                    var index = ress.FindIndex(item => item.Key == depKey);
                    graph[i].Dependencies.Add(graph[index]);
                }
            }

            var loop = FindLoop(graph);
            if (loop != null)
            {
                // A loop is only logged; the ordering below still ends because nodes already
                // entered are skipped.
                Debug.LogError("Loop detected! " + loop.Data.Key);
            }

            //按depend顺序排序
            graph.ForEach(n => n.Visitors = 0);
            // Visitors was reset just above because FindLoop can leave nonzero counts, and
            // AddLoadingNode uses them as visited marks.
            var result = new List<LoadingNode>();
            for (var i = 0; i < graph.Count; i++)
            {
                AddLoadingNode(result, graph[i]);
            }

            return result;
        }

        private static void AddLoadingNode(List<LoadingNode> result, LoadingNode node)
        {
            // Depth-first post-order: dependencies are added before the node, so A needing B
            // needing C yields [C, B, A]; Visitors marks nodes already entered, which stops
            // recursion around a loop.
            if (result.Contains(node) || node.Visitors > 0)
            {
                return;
            }
            node.Visitors++;
            for (var i = 0; i < node.Dependencies.Count; i++)
            {
                var dep = node.Dependencies[i];
                AddLoadingNode(result, dep);
            }
            if (!result.Contains(node))
            {
                result.Add(node);
            }
        }

        private static LoadingNode FindLoop(List<LoadingNode> graph)
        {
            for (var i = 0; i < graph.Count; i++)
            {
                graph.ForEach(n => n.Visitors = 0);
                var found = FindLoopLeaf(graph[i]);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static LoadingNode FindLoopLeaf(LoadingNode node)
        {
            // Visitors counts how often the node sits on the current path and is decremented when
            // the walk leaves it. A shared dependency reached by two branches is therefore not a
            // loop, while a node reached again through its own dependencies is.
            node.Visitors++;

            if (node.Visitors > 1)
            {
                return node;
            }

            for (var i = 0; i < node.Dependencies.Count; i++)
            {
                var dep = node.Dependencies[i];
                var found = FindLoopLeaf(dep);
                if (found != null)
                {
                    return found;
                }
            }

            node.Visitors--;
            return null;
        }

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
