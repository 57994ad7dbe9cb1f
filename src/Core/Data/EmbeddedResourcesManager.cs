/*
 * Serves resources listed in a JSON manifest shipped under Unity Resources, and acts as the
 * fallback context for AppResourceManager. Create loads the manifest and indexes its entries by
 * key. Evaluate loads a resource on first request, after its dependencies, and caches it. Entries
 * whose value starts with the rbundle prefix resolve lazily through an RBundleComponent stored
 * under another key, which is itself evaluated through this manager; all other entries load from
 * Resources by path. Dispose disposes every cached resource and forgets the manifest entries.
 */
using System;
using System.Collections.Generic;
using Core.Data.Model;
using UnityEngine;
using Core.Serialization;

namespace Core.Data
{
    public class EmbeddedResourcesManager : IDisposable, IDynamicContext
    {
        private const string EmbeddedManifestResourcePath = "DataManagement/emb_manifest";

        /// <summary>
        /// Loaded resources by key, including dependencies loaded on behalf of another entry.
        /// </summary>
        private readonly Dictionary<string, Resource> _cache = new Dictionary<string, Resource>();

        /// <summary>
        /// Manifest entries by key; a key repeated in the manifest makes Init throw from
        /// Dictionary.Add.
        /// </summary>
        private readonly Dictionary<string, ResourceData> _resourcesData = new Dictionary<string, ResourceData>();

        private ResourceManifest _manifest = null;

        private EmbeddedResourcesManager()
        {
        }

        /// <summary>
        /// The constructor is private, so every instance passes through Init before use.
        /// </summary>
        public static IDynamicContext Create()
        {
            EmbeddedResourcesManager manager = new EmbeddedResourcesManager();
            manager.Init();
            return manager;
        }

        private void Init()
        {
            LoadManifest();
            // With no manifest the manager stays empty: Contains is false and Evaluate returns
            // null for every key.
            if (_manifest == null)
            {
                return;
            }

            foreach (var data in _manifest.Resources)
            {
                _resourcesData.Add(data.Key, data);
            }
        }

        #region IDynamicContext

        /// <summary>
        /// Reports manifest membership, not whether the resource has loaded or can load.
        /// </summary>
        public bool Contains(string key)
        {
            return _resourcesData.ContainsKey(key);
        }

        public object Evaluate(string key)
        {
            Resource resource;
            if (_cache.TryGetValue(key, out resource))
            {
                return resource.GetValue();
            }

            // LoadResource loads and caches the dependencies before this entry, so they enter the
            // cache ahead of it.
            resource = LoadResource(key);
            // A failed load is not cached, so the next Evaluate tries again.
            if (resource != null)
            {
                _cache.Add(key, resource);
                return resource.GetValue();
            }

            return null;
        }

        public T Evaluate<T>(string key)
        {
            var result = Evaluate(key);
            // Unity objects go through the same conversion as in AppResourceManager, e.g. a
            // GameObject requested as a Component type yields that component.
            if (AppResourceManager.IsUObject(result))
            {
                return AppResourceManager.TryResolveUObject<T>(result);
            }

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

        private Resource LoadResource(string key)
        {
            ResourceData data;
            if (!_resourcesData.TryGetValue(key, out data))
            {
                return null;
            }

            // A dependency that fails to load aborts this entry, which returns null without
            // creating a loader.
            var loaded = LoadDeps(data);
            if (!loaded)
            {
                return null;
            }

            // Both loader kinds finish inside their constructors, so TheResource is read straight
            // away without waiting.
            ResourceLoaderBase loader = CreateLoader(data);
            Resource resource = loader.TheResource;
            return resource;
        }


        private bool LoadDeps(ResourceData data)
        {
            // Dependencies already cached are skipped; the rest go through LoadResource, which
            // loads their own dependencies first.
            foreach (var depKey in data.Deps)
            {
                if (_cache.ContainsKey(depKey))
                {
                    continue;
                }

                Resource resource = LoadResource(depKey);
                if (resource == null)
                {
                    return false;
                }

                _cache.Add(depKey, resource);
            }

            return true;
        }

        private ResourceLoaderBase CreateLoader(ResourceData data)
        {
            // Example: a value "rbundle:ui" yields a loader that looks up key "ui" as the bundle.
            if (data.Value.StartsWith(AppResourceManager.RBUNDLE_PREFIX))
            {
                return new BundledResourceLoader(this, data);
            }

            return new UResourceLoader(data);
        }

        private void LoadManifest()
        {
            // The manifest is a TextAsset read from a Resources folder path.
            var jsonManifest = Resources.Load(EmbeddedManifestResourcePath, typeof(TextAsset)) as TextAsset;
            if (jsonManifest == null)
            {
                Logger.Error.Log("Embedded resources manifest could not be loaded.");
                return;
            }


            try
            {
                _manifest = Serialization.Serialization.Serializer.DeSerializeFromString<ResourceManifest>(jsonManifest.text);
            }
            catch (Exception ex)
            {
                Logger.Error.Log("Cannot parse embedded manifest, error = " + ex.Message);
            }
        }

        #region IDisposable

        /// <summary>
        /// Disposing a cached resource runs the cleanup chosen by its RUObject factory; both maps
        /// are cleared, so later lookups find nothing.
        /// </summary>
        public void Dispose()
        {
            foreach (var resource in _cache.Values)
            {
                resource.Dispose();
            }
            _cache.Clear();
            _resourcesData.Clear();
        }

        #endregion IDisposable

        /// <summary>
        /// Loader for bundle-backed entries; it does no loading of its own and is done immediately.
        /// </summary>
        private class BundledResourceLoader : ResourceLoaderBase
        {
            private readonly string _bundleKey;

            public BundledResourceLoader(IDynamicContext context, ResourceData data) : base(data)
            {
                // Removes the prefix to get the key of the RBundleComponent entry.
                _bundleKey = data.Value.Substring(AppResourceManager.RBUNDLE_PREFIX.Length);
                TheResource = new BundledResource(context, _bundleKey, data.Key);
            }

            public override bool IsDone()
            {
                return true;
            }

            private class BundledResource : Resource
            {
                private readonly IDynamicContext _context;
                private readonly string _bundleKey;
                /// <summary>
                /// Set on the first GetValue and reused afterwards.
                /// </summary>
                private RBundleComponent _bundle;

                public BundledResource(IDynamicContext context, string bundleKey, string key)
                {
                    _context = context;
                    _bundleKey = bundleKey;
                    Key = key;
                }

                /// <summary>
                /// The bundle component is resolved through the context on the first call; the
                /// asset is then looked up by name, using this resource's key.
                /// </summary>
                public override object GetValue()
                {
                    _bundle = _bundle ?? _context.Evaluate<RBundleComponent>(_bundleKey);
                    return _bundle.Evaluate(Key);
                }

                public override void SetValue(object value)
                {
                    throw new NotSupportedException();
                }
            }
        }
    }
}
