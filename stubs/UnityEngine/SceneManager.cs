// Stand-in for the Unity engine: scenes, which hold what the host builds on sceneLoaded; a load completes on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; set; }

        /// <summary>
        /// Any name gets an index in this stub: an unknown name is appended to the build order the
        /// first time it is asked for, where Unity gives -1 for a scene not in the build settings.
        /// </summary>
        public int buildIndex => name == null ? -1 : SceneManager.BuildIndex(name);

        public bool isLoaded => name != null && SceneManager._loaded.Contains(name);
    }

    /// <summary>The first scene is "Boot". A single-mode load destroys every root object not kept with DontDestroyOnLoad.</summary>
    public class SceneManager
    {
        private sealed class Load
        {
            internal string Name;
            internal LoadSceneMode Mode;
            internal AsyncOperation Operation;
        }

        internal const string DontDestroyScene = "DontDestroyOnLoad";
        private const string FirstScene = "Boot";
        internal static readonly List<string> _loaded = new List<string> { FirstScene };
        private static readonly List<string> _buildOrder = new List<string> { FirstScene };
        private static readonly List<Load> _pending = new List<Load>();
        private static string _active = FirstScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene(_active);
        }

        /// <summary>
        /// This stub returns a Scene for any name, loaded or not, while Unity's GetSceneByName
        /// searches only loaded scenes and otherwise gives an invalid Scene.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            return new Scene(name);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            _pending.Add(new Load { Name = sceneName, Mode = mode, Operation = new AsyncOperation() });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var load = new Load { Name = sceneName, Mode = LoadSceneMode.Single, Operation = new AsyncOperation() };
            _pending.Add(load);
            return load.Operation;
        }

        public static bool UnloadScene(string sceneName)
        {
            if (!_loaded.Contains(sceneName) || _loaded.Count == 1)
            {
                return false;
            }
            DestroyRoots(sceneName);
            _loaded.Remove(sceneName);
            if (_active == sceneName)
            {
                _active = _loaded[0];
            }
            return true;
        }

        internal static int BuildIndex(string name)
        {
            if (!_buildOrder.Contains(name))
            {
                _buildOrder.Add(name);
            }
            return _buildOrder.IndexOf(name);
        }

        /// <summary>Completes the loads asked for before this frame.</summary>
        internal static void CompleteLoads()
        {
            Load[] loads = _pending.ToArray();
            _pending.Clear();
            foreach (Load load in loads)
            {
                if (load.Mode == LoadSceneMode.Single)
                {
                    foreach (string scene in _loaded.ToArray())
                    {
                        DestroyRoots(scene);
                    }
                    _loaded.Clear();
                    _active = load.Name;
                    Time._levelLoadTime = Time.time;
                }
                if (!_loaded.Contains(load.Name))
                {
                    _loaded.Add(load.Name);
                }
                load.Operation.isDone = true;
                try
                {
                    sceneLoaded?.Invoke(new Scene(load.Name), load.Mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void DestroyRoots(string scene)
        {
            foreach (GameObject go in EngineLoop._objects.ToArray())
            {
                if (go && (object)go._transform._parent == null && go._scene == scene)
                {
                    EngineLoop.DestroyNow(go);
                }
            }
        }

        internal static void Reset()
        {
            _loaded.Clear();
            _loaded.Add(FirstScene);
            _pending.Clear();
            _active = FirstScene;
            sceneLoaded = null;
        }
    }
}
