/*
 * Another IDynamicContext over a manifest in Resources, this one under a Configs path, that loads
 * each entry straight from Resources by path, with no dependency handling. Create loads the
 * manifest and indexes its entries. Evaluate loads an entry on first request and caches the
 * resource. Dispose unloads the cached assets.
 */
using System;
using System.Collections.Generic;
using Core.Data.Model;
using UnityEngine;

namespace Core.Data
{
    public class LegResourceManager : IDisposable, IDynamicContext
    {
        private const string kLegManifestResourcePath = "DataManagement/Configs/leg_manifest";

        private readonly Dictionary<string, Resource> _cache = new Dictionary<string, Resource>();
        
        private readonly Dictionary<string, ResourceData> _resourcesData = new Dictionary<string, ResourceData>();

        private ResourceManifest _leg_manifest = null;

        private LegResourceManager()
        {
        }

        private void Init()
        {
            LoadManifest();
            // Requires the manifest to have loaded; _leg_manifest stays null when the TextAsset is
            // missing or fails to parse.
            foreach (var data in _leg_manifest.Resources)
            {
                _resourcesData.Add(data.Key, data);
            }
        }

        #region IDynamicContext

        public bool Contains(string key)
        {
            return _resourcesData.ContainsKey(key);
        }

        public object Evaluate(string key)
        {
            if (_cache.ContainsKey(key))
                return _cache[key].GetValue();

            if (_resourcesData.ContainsKey(key))
            {
                // UResourceLoader loads synchronously in its constructor, so TheResource is read
                // immediately.
                var loader = new UResourceLoader(_resourcesData[key]);
                var res = loader.TheResource;

                // Cached on first use, so later calls skip Resources.Load.
                _cache.Add(key, res);

                return res.GetValue();
            }

            return null;
        }

        public T Evaluate<T>(string key)
        {
            // A plain cast with no Unity-object conversion, unlike in the embedded manager.
            return (T)Evaluate(key);
        }

        public void Set(string key, object value)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<KeyValuePair<string, object>> Enumerate()
        {
            throw new NotSupportedException();
        }

        public T As<T>() where T : class, IDynamicContext
        {
            return this as T;
        }

        #endregion IDynamicContext

        public static IDynamicContext Create()
        {
            LegResourceManager manager = new LegResourceManager();
            manager.Init();
            return manager;
        }

        private void LoadManifest()
        {
            var localManifest = Resources.Load(kLegManifestResourcePath, typeof(TextAsset)) as TextAsset;

            try
            {
                if (null != localManifest)
                {
                    _leg_manifest = Serialization.Serialization.Serializer.DeSerializeFromString<ResourceManifest>(localManifest.text);
                }
            }
            catch (Exception)
            {
                Debug.LogError("Cannot parse local manifest");
            }

        }

        #region IDisposable

        public void Dispose()
        {
            foreach (var i in _cache)
            {
                // Unloads each cached asset through Resources instead of disposing the Resource
                // wrappers; manifest entries remain, so keys can load again afterwards.
                Resources.UnloadAsset(i.Value.GetValue() as UnityEngine.Object);
            }

            _cache.Clear();
        }

        #endregion IDisposable
    }
}
