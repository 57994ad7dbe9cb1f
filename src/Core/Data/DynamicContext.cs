/*
 * Stores named values in a dictionary and serves them as an IDynamicContext; Set inserts or
 * replaces, and a lookup of a missing key yields null or default(T).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Core.Data
{
    [Serializable]
    public class DynamicContext : IDynamicContext
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public DynamicContext()
        {
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public object Evaluate(string key)
        {
            object val = null;
            _values.TryGetValue(key, out val);
            return val;
        }

        public void Set(string key, object value)
        {
            //if the key exists then update it
            if (_values.ContainsKey(key))
            {
                _values[key] = value;
            }
            else
            {
                //else insert it
                _values.Add(key, value);
            }
        }

        public T Evaluate<T>(string key)
        {
            var val = Evaluate(key);
            if (val == null)
            {
                return default(T);
            }

            if (val is T)
            {
                return (T) val;
            }

            // Values that are not already a T but that AppResourceManager recognizes as Unity
            // objects are resolved through it instead of being cast.
            if (AppResourceManager.IsUObject(val))
            {
                return AppResourceManager.TryResolveUObject<T>(val);
            }

            // Any other value is cast directly, which throws InvalidCastException when the types
            // do not match.
            return (T) val;
        }

        public T As<T>() where T : class, IDynamicContext
        {
            return this as T;
        }

        public IEnumerable<KeyValuePair<string, object>> Enumerate()
        {
            // Returns the dictionary itself rather than a copy.
            return _values;
        }

        public IEnumerable<KeyValuePair<string, object>> EnumerateValues()
        {
            return null;
        }
    }
}
