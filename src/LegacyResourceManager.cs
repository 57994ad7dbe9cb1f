using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads an asset named name from the Resources folder path. Cached assets are kept for the
/// session and served again while they are alive.
/// </summary>
public static class LegacyResourceManager
{
    private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

    public static T LoadResourcesForObject<T>(string name, string path, bool cache = true) where T : Object
    {
        return Load(name, path, typeof(T), cache) as T;
    }

    public static Object LoadResourcesForObject(string name, string path, bool cache)
    {
        return Load(name, path, typeof(Object), cache);
    }

    private static Object Load(string name, string path, Type type, bool cache)
    {
        var fullPath = string.IsNullOrEmpty(path) ? name : path.TrimEnd('/') + "/" + name;

        Object result;
        if (_cache.TryGetValue(fullPath, out result) && result && type.IsInstanceOfType(result))
        {
            return result;
        }

        result = Resources.Load(fullPath, type);
        if (result == null)
        {
            Logger.Error.Log("LegacyResourceManager", "Can't load " + fullPath);
        }
        else if (cache)
        {
            _cache[fullPath] = result;
        }

        return result;
    }
}
