/*
 * Keeps a keyed registry of Resource objects and answers lookups by key, passing any key it does
 * not hold to an optional fallback context set through Init. Evaluate returns a registered
 * resource's value first, then the fallback's non-null result, and otherwise logs an error and
 * returns null. The generic Evaluate adds conversions: a TextAsset becomes its text when T accepts
 * a string, and Unity objects go through TryResolveUObject, which the embedded manager also uses.
 * Unregistering, or disposing the manager, disposes the held resources, and Dispose also disposes
 * the fallback when it is disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Data
{
    public class AppResourceManager : IDisposable, IResourceManager, IDynamicContext
    {
        /// <summary>
        /// Manifest values starting with this prefix point to the key of an RBundleComponent entry;
        /// the embedded manager strips the prefix to get that key.
        /// </summary>
        public const string RBUNDLE_PREFIX = "rbundle:";

        /// <summary>
        /// Keyed by Resource.Key, one resource per key.
        /// </summary>
        private readonly Dictionary<string, Resource> _resourcesDic = new Dictionary<string, Resource>();

        /// <summary>
        /// Consulted only for keys missing from _resourcesDic; it stays null until Init passes one.
        /// </summary>
        private IDynamicContext _fallbackContext;

        public AppResourceManager()
        {
        }

        public int ManifestVersion { get; set; }

        /// <summary>
        /// Select hands callers a lazy sequence over the registry rather than the dictionary object
        /// itself.
        /// </summary>
        public IEnumerable<KeyValuePair<string, Resource>> Resources
        {
            get { return _resourcesDic.Select(i => i); }
        }

        public void Init(IDynamicContext fallbackContext = null)
        {
            _fallbackContext = fallbackContext;
        }

        /// <summary>
        /// Disposes every held resource before clearing; the fallback context is left untouched.
        /// </summary>
        public void UnRegisterAll()
        {
            foreach (var keyValuePair in _resourcesDic)
            {
                keyValuePair.Value.Dispose();
            }

            _resourcesDic.Clear();
        }

        public void Register(Resource resource)
        {
            var key = resource.Key;
            // A resource without a key is logged and never stored.
            if (string.IsNullOrEmpty(key))
            {
                UnityEngine.Debug.LogError("key is null");
                return;
            }

            // A duplicate key overwrites the stored entry; the replaced resource is not disposed
            // here.
            if (_resourcesDic.ContainsKey(key))
            {
                _resourcesDic[key] = resource;
            }
            else
            {
                _resourcesDic.Add(key, resource);
            }
        }

        /// <summary>
        /// Missing keys are ignored; a found resource is disposed first, then removed.
        /// </summary>
        public void UnRegister(string key)
        {
            Resource resource = null;
            if (_resourcesDic.TryGetValue(key, out resource))
            {
                resource.Dispose();
                _resourcesDic.Remove(key);
            }
        }

        public bool Contains(string key)
        {
            // True when either the registry or the fallback knows the key.
            return _resourcesDic.ContainsKey(key) || (_fallbackContext != null && _fallbackContext.Contains(key));
        }

        public object Evaluate(string key)
        {
            Resource resource = null;
            if (_resourcesDic.TryGetValue(key, out resource))
                return resource.GetValue();
            else
            {
                // A null result from the fallback is treated like a missing key and falls through
                // to the error log.
                if (_fallbackContext != null)
                {
                    var ret = _fallbackContext.Evaluate(key);
                    if (ret != null)
                        return ret;
                }
            }

            Logger.Error.Log(this, "Can't find " + key + " resource");
            return null;
        }

        public T Evaluate<T>(string key)
        {
            var value = Evaluate(key);
            // Conversions run only when the raw value is not already a T.
            if (!(value is T))
            {
                // Example: a TextAsset registered under a key and read with Evaluate<string>
                // returns the asset's text.
                if (value is TextAsset && typeof(T).IsAssignableFrom(typeof(string)))
                {
                    object text = ((TextAsset)value).text;
                    return (T)text;
                }
                else if (IsUObject(value))
                {
                    return TryResolveUObject<T>(value);
                }
            }

            // Any other value is cast directly, so a non-null value of an unrelated type raises
            // InvalidCastException.
            return (T)value;
        }

        /// <summary>
        /// Values only enter through Register; setting by key and enumeration are not supported.
        /// </summary>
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

        public void Dispose()
        {
            UnRegisterAll();
            var disposable = _fallbackContext as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Converts a Unity object to the requested type. A Component type is fetched with
        /// GetComponent on the component or GameObject, a GameObject is taken from a Component, and
        /// a Texture2D becomes a Sprite covering the whole texture. Any other combination, or a
        /// failed cast, is logged and yields default(T).
        /// </summary>
        public static T TryResolveUObject<T>(object data)
        {
            var obj = data;
            try
            {
                if (typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    if (obj is Component)
                    {
                        obj = (obj as Component).GetComponent<T>();
                    }
                    else if (obj is GameObject)
                    {
                        obj = (obj as GameObject).GetComponent<T>();
                    }

                    return (T)obj;
                }

                if (typeof(GameObject).IsAssignableFrom(typeof(T)) && obj is Component)
                {
                    obj = (obj as Component).gameObject;
                    return (T)obj;
                }

                if (typeof(T) == typeof(Sprite) && obj is Texture2D)
                {
                    var texture2D = (Texture2D)obj;
                    Logger.Error.Log("Trying evaluate Sprite when resource is a Texture, name = " + texture2D.name);
                    // The rect spans the whole texture, e.g. 256x128 gives Rect(0, 0, 256, 128);
                    // the pivot (0.5, 0.5) is its centre.
                    var sprite = Sprite.Create(texture2D,
                        new Rect(0, 0, (float)texture2D.width, (float)texture2D.height),
                        new Vector2(0.5f, 0.5f));
                    return (T)((object)sprite);
                }

                // Thrown only to reach the catch below, so unsupported pairs are logged and return
                // default(T) the same way failed casts do.
                throw new InvalidOperationException("Cannot resolve U Object");
            }
            catch (Exception ex)
            {
                Logger.Error.Log(ex.Message);
            }

            return default(T);
        }

        /// <summary>
        /// Decides whether Evaluate hands a value to TryResolveUObject; other Unity objects such as
        /// a TextAsset are not included.
        /// </summary>
        public static bool IsUObject(object data)
        {
            return (data is Component || data is GameObject || data is Texture || data is Sprite);
        }
    }
}
