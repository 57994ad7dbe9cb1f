/*
 * Resource wrapper for Unity objects whose factory decides the cleanup done on dispose. Assets
 * from Resources or an asset bundle are unloaded, instantiated objects are destroyed, and objects
 * owned elsewhere are left alone. The nested subclasses carry these variants, so callers choose
 * ownership by choosing the factory.
 */
using UnityEngine;

namespace Core.Data
{
    public class RUObject : Resource<Object>
    {
        protected RUObject(string key, Object value)
        {
            Key = key;
            Value = value;
        }

        protected override void OnDestroy()
        {
            // For a component, the asset unloaded is its GameObject.
            Component component = Value as Component;
            if (null != component)
            {
                Resources.UnloadAsset(component.gameObject);
            }
            else
            {
                Resources.UnloadAsset(Value);
            }
        }

        public static RUObject Create(string key, string localResourcesPath)
        {
            var loadedValue = Resources.Load(localResourcesPath);
            // An unknown path gives null instead of an empty wrapper; UResourceLoader logs that
            // case.
            if (loadedValue == null)
            {
                return null;
            }

            return new RUObject(key, loadedValue);
        }

        /// <summary>
        /// The object is destroyed with Object.Destroy when the resource is disposed.
        /// </summary>
        public static RUObject Create(string key, Object instantiatedObject)
        {
            return new DUObject(key, instantiatedObject);
        }

        public static RUObject CreateNoDestroy(string key, Object nonOwnedObject)
        {
            // An empty key is logged with the object as context and yields null.
            if(string.IsNullOrEmpty(key))
            {
                Debug.LogWarning("Cannot register " + nonOwnedObject + ", key is empty", nonOwnedObject);
                return null;
            }
            // For objects owned elsewhere, such as scene components registered by
            // ResourceComponent; disposing the wrapper does nothing.
            return new RUObjectNoDestroy(key, nonOwnedObject);
        }

        /// <summary>
        /// The loaded asset is owned by the resource and unloaded on dispose.
        /// </summary>
        public static RUObject Create(string key, AssetBundle assetBundle, string assetName)
        {
            return new RUObject(key, assetBundle.LoadAsset(assetName));
        }

        #region Private Implementation

        private class DUObject : RUObject
        {
            public DUObject(string key, Object value) : base(key, value)
            {
            }

            protected override void OnDestroy()
            {
                Object.Destroy(Value);
            }
        }

        private class RUObjectNoDestroy : RUObject
        {
            public RUObjectNoDestroy(string key, Object value) : base(key, value)
            {
            }

            protected override void OnDestroy()
            {
            }
        }

        #endregion
    }
}
