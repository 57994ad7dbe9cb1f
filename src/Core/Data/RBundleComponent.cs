/*
 * MonoBehaviour that holds a serialized array of Unity objects and answers lookups by object name,
 * as the bundle-backed entries of the embedded resource manager need. The name index is built on
 * the first Evaluate and never rebuilt, so later changes to _resources are not seen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Data
{
    public class RBundleComponent : MonoBehaviour
    {
        [SerializeField]
        private string[] _roots;

        [SerializeField, HideInInspector]
        private int _importDataTypes;

        [SerializeField]
        private Object[] _resources;

        private Dictionary<string, Object> _cache;

        public IEnumerable<Object> Resources
        {
            get { return _resources; }
        }

        /// <summary>
        /// Null slots and repeated names are logged and skipped; when names repeat, the first
        /// object in the array wins.
        /// </summary>
        private void EnsureCache()
        {
            if (_cache != null)
            {
                return;
            }

            _cache = new Dictionary<string, Object>();
            for (int i = 0; i < _resources.Length; i++)
            {
                Object resource = _resources[i];
                if (null == resource)
                {
                    Logger.Error.Log("Resource is NULL!");
                    continue;
                }

                if (_cache.ContainsKey(resource.name))
                {
                    Logger.Error.LogFormat("Resource {0} has been already registered!", resource.name);
                    continue;
                }

                _cache.Add(resource.name, resource);
            }
        }

        public object Evaluate(string key)
        {
            EnsureCache();
            Object resource;
            if (_cache.TryGetValue(key, out resource))
            {
                return resource;
            }

            // An unknown name gives null rather than an error.
            return null;
        }
    }
}
